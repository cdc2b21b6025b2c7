/*
 * Loads a bill or bill-insert PDF each time the page appears and exposes the file's local path
 * through PdfFilePahth for the view. OnAppearingAsync calls DownloadAndDisplayPDFAsync, which
 * checks the network and then branches on BillInfoMapperInstance.BillType. None first fetches
 * statement details into BillInfo, HistoryBillView goes through HandleViewBill, and
 * HistoryBillInsertView runs an inline variant for the insert. Each path derives a local file name
 * from the bill type and statement token, reuses a stored file or downloads it through the account
 * service, and hands the path to DisplayPDF. BillInfoMapperInstance must be set before the page
 * appears.
 */
namespace DALSALIN.Mobile.ViewModels
{
    using GalaSoft.MvvmLight.Views;
    using DALSALIN.Mobile.Enums;
    using DALSALIN.Mobile.Exceptions;
    using DALSALIN.Mobile.Interfaces;
    using DALSALIN.Mobile.Interfaces.ViewModels;
    using DALSALIN.Mobile.Models;
    using DALSALIN.Mobile.Resx;
    using DALSALIN.Mobile.Services;
    using DALSALIN.Mobile.Utilities;
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// PDFViewModel class
    /// </summary>
    public class PDFViewModel : ExtendedViewModelBase
    {
        /// <summary>
        /// Supplies the statement-detail lookup and both PDF downloads.
        /// </summary>
        private IAccountService accountService;
        private IAppManager appManager;
        private IHelper helper;
        private ICredentialsService credentialsService;
        /// <summary>
        /// Set only by DisplayPDF, and only after the file at that path is confirmed to exist.
        /// </summary>
        private string _pdfPath;
        /// <summary>
        /// Busy flag for the PDF work, kept apart from the inherited IsActivityInProgress that the
        /// download methods clear.
        /// </summary>
        private bool ispdfActivityInProgress;

        /// <summary>
        /// Initializes a new instance of the <see cref="PDFViewModel" /> class.
        /// </summary>
        /// <param name="navigationService">navigationService parameter</param>
        /// <param name="dialogService">dialogService parameter</param>
        /// <param name="accountService">accountService parameter</param>
        /// <param name="appManager">IApp manager parameter</param>
        /// <param name="helper">Helper parameter</param>
        /// <param name="credentialsService">credentialsService parameter</param>
        public PDFViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IAccountService accountService, IAppManager appManager, IHelper helper, ICredentialsService credentialsService)
               : base(navigationService, dialogService)
        {
            try
            {
                this.navigationService = navigationService;
                this.accountService = accountService;
                this.appManager = appManager;
                this.helper = helper;
                this.credentialsService = credentialsService;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), ".ctor");
            }
        }

        /// <summary>
        /// Gets or sets the PDF File Path
        /// </summary>
        public string PdfFilePahth
        {
            get
            {
                return this._pdfPath;
            }

            set
            {
                this.Set(ref this._pdfPath, value, true);
            }
        }

        /// <summary>
        /// Called when The page is Appearing
        /// </summary>
        /// <returns>Task object</returns>
        public async override Task OnAppearingAsync()
        {
            // Base work runs first. The download logic then repeats on every appearance, but a PDF
            // already stored locally is shown without being downloaded again.
            await base.OnAppearingAsync();
            await this.DownloadAndDisplayPDFAsync();
        }

        /// <summary>
        /// Download ViewBill
        /// </summary>
        /// <param name="filePath">filepath parameter</param>
        /// <returns>awaitable task to download view bill</returns>
        public async Task<bool> DownloadViewBillPDF(string filePath)
        {
            // Clears the inherited busy flag only; IspdfActivityInProgress is left for DisplayPDF
            // and the caller to reset.
            this.IsActivityInProgress = false;

            // DateTime.Parse reads StatementDate with the current culture. A null or unparsable
            // value throws, and DownloadAndDisplayPDFAsync catches that as a general error, logs
            // it and navigates back. The returned bool tells HandleViewBill whether to display the
            // file at filePath.
            return await this.accountService.DownloadViewBillPDF(
            filePath,
            this.BillInfoMapperInstance.AccountNumber,
            this.BillInfoMapperInstance.BillInfo.StatementToken,
            DateTime.Parse(this.BillInfoMapperInstance.BillInfo.StatementDate),
            DocumentType.AccountStatement);
        }

        /// <summary>
        /// Downloads the Bill Insert PDF
        /// </summary>
        /// <param name="filePath">filepath parameter</param>
        /// <returns>awaitable task download bill insert</returns>
        public async Task<bool> DownloadBillInsertPDF(string filePath)
        {
            this.IsActivityInProgress = false;

            // Unlike the statement download, no statement token is sent; the account number and
            // parsed statement date identify the insert. A false result makes the caller navigate
            // back.
            return await this.accountService.DownloadBillInsertPDF(
                filePath,
                this.BillInfoMapperInstance.AccountNumber,
                DateTime.Parse(this.BillInfoMapperInstance.BillInfo.StatementDate),
                true);
        }

        /// <summary>
        /// Used to Check StatementDetails Contains a Recent Bill
        /// </summary>
        /// <returns>awaitable task object with boolean response</returns>
        public async Task<bool> CheckForRecentAccountAndFillIfAvailable()
        {
            this.IsActivityInProgress = false;

            // The result replaces BillInfo only when it carries a document id.
            var statementDetail = await this.accountService.GetStatementDetailAsync(this.BillInfoMapperInstance.AccountNumber, true);

            // Any null level, or a document id of 0, counts as no statement, so false is returned
            // and BillInfo keeps its old value.
            if (statementDetail != null &&
                statementDetail.statementDetail != null &&
                statementDetail.statementDetail.statementDocumentId != 0)
            {
                // The numeric document id becomes the statement token: id 48213 gives token
                // "48213". The date fields are turned into strings so DateTime.Parse can read
                // StatementDate later.
                var statementdetail = new Models.Statement()
                {
                    StatementToken = statementDetail.statementDetail.statementDocumentId.ToString(),
                    StatementDate = Convert.ToString(statementDetail.statementDetail.statementDate),
                    AmountDue = statementDetail.statementDetail.statementAmount,
                    DueDate = Convert.ToString(statementDetail.statementDetail.statementDueDate)
                };
                // BillType is not changed, so the later file name is still derived from
                // BillViewType.None together with the new token.
                this.BillInfoMapperInstance.BillInfo = statementdetail;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Used to Navigate Back Based on the Messages
        /// </summary>
        /// <param name="message">message parameter</param>
        public async void NavigateBack(string message)
        {
            // Because this is async void, callers cannot await it. DownloadAndDisplayPDFAsync goes
            // on to clear its busy flag while the error dialog is still open, and the page is
            // popped only when the user taps OK.
            await this.dialogService.ShowError(
                         message,
                         Constants.AlertTitle,
                         AppResources.OKParameter,
                         () =>
                         {
                             this.navigationService.GoBackAsync();
                         });
        }

        /// <summary>
        /// Gets or sets a value indicating whether PDf is in progress
        /// </summary>
        public bool IspdfActivityInProgress
        {
            get
            {
                return this.ispdfActivityInProgress;
            }

            set
            {
                this.Set(ref this.ispdfActivityInProgress, value);
            }
        }

        /// <summary>
        /// Gets or sets the instance of BillInfoMapper
        /// </summary>
        public BillInfoMapper BillInfoMapperInstance
        {
            // Must be set before the page appears. If it is null, the switch in
            // DownloadAndDisplayPDFAsync throws NullReferenceException, which is logged and
            // answered by navigating back.
            get; set;
        }

        /// <summary>
        /// Downloads the PDF and display it on the UI
        /// </summary>
        /// <returns>awaitable task object</returns>
        private async Task DownloadAndDisplayPDFAsync()
        {
            try
            {
                // Maps the connection state to a resource string and compares it. When offline,
                // the user is alerted and the method returns before the busy flag is raised, so
                // nothing needs resetting.
                if ((App.Locator.DependencyService.Get<INetworkStateManager>().IsConnected ? AppResources.NetworkConnected : AppResources.NetworkNotConnected) == AppResources.NetworkNotConnected)
                {
                    await this.ShowAlertDialog(AppResources.InternetConnectivity, AppResources.Alert);
                    return;
                }

                // Raised here, then lowered by DisplayPDF on the display paths and again after the
                // try block. Every path that reaches the switch therefore ends not busy, including
                // those that end in a caught exception.
                this.IspdfActivityInProgress = true;

                switch (this.BillInfoMapperInstance.BillType)
                {
                    case BillViewType.None:

                        // No statement was chosen, so the statement detail is fetched and written
                        // into BillInfo. Without one, the user sees PDFNotFound and the page goes
                        // back.
                        var IsAccountAvailable = await this.CheckForRecentAccountAndFillIfAvailable();
                        if (IsAccountAvailable)
                        {
                            await this.HandleViewBill();
                            break;
                        }

                        this.NavigateBack(AppResources.PDFNotFound);
                        break;

                    case BillViewType.HistoryBillView:
                        await this.HandleViewBill();
                        break;

                    case BillViewType.HistoryBillInsertView:
                        {
                            // The same derived name serves as the cache lookup key and, through
                            // GetPDFFullPath, as the download target, so a later appearance finds
                            // the downloaded insert.
                            var PdfFileNameWithNonCrossPlatformCharecters = App.Locator.Helper.GenerateStatementTokenDirectoryName(this.BillInfoMapperInstance.BillType, this.BillInfoMapperInstance.BillInfo.StatementToken);

                            if (App.Locator.Helper.IsStatmementExistsInLocal(PdfFileNameWithNonCrossPlatformCharecters))
                            {
                                string pdfPath = App.Locator.Helper.GetPDFFullPath(PdfFileNameWithNonCrossPlatformCharecters);
                                await this.DisplayPDF(pdfPath);
                                break;
                            }
                            else
                            {
                                string pdfPath = App.Locator.Helper.GetPDFFullPath(PdfFileNameWithNonCrossPlatformCharecters);
                                // A failed download navigates back with a fixed message, whereas
                                // HandleViewBill shows an alert and keeps the page open.
                                if (await this.DownloadBillInsertPDF(pdfPath) == true)
                                {
                                    await this.DisplayPDF(pdfPath);
                                }
                                else
                                {
                                    this.NavigateBack("We’re experiencing system issues. Please try again later.");
                                }

                                break;
                            }
                        }
                }
            }
            catch (ServiceAuthenticationException ex)
            {
                // Authentication failures only show an alert and the page stays. Request failures
                // and any other exception navigate back, the latter after logging to telemetry.
                await this.ShowAlertDialog(ex?.ErrorResponse?.Message ?? Constants.ErrorMessage);
            }
            catch (HttpRequestExceptionEx ex)
            {
                this.NavigateBack(ex?.ErrorDetails?.Message ?? Constants.ErrorMessage);
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(ex, this.GetType(), "DownloadAndDisplayPDFAsync");
                this.NavigateBack(Constants.ErrorMessage);
            }

            this.IspdfActivityInProgress = false;
        }

        /// <summary>
        /// Shows the statement PDF for the current BillInfo token, reading the local copy when one
        /// exists and otherwise downloading to the same derived path first.
        /// </summary>
        private async Task HandleViewBill()
        {
            var PdfFileNameWithNonCrossPlatformCharecters = App.Locator.Helper.GenerateStatementTokenDirectoryName(this.BillInfoMapperInstance.BillType, this.BillInfoMapperInstance.BillInfo.StatementToken);

            // check locally for the Pdf based on the StatmentToken and both ViewTypes
            if (App.Locator.Helper.IsStatmementExistsInLocal(PdfFileNameWithNonCrossPlatformCharecters))
            {
                string pdfPath = App.Locator.Helper.GetPDFFullPath(PdfFileNameWithNonCrossPlatformCharecters);

                await this.DisplayPDF(pdfPath);
            }
            else
            {
                // if not present then Download,save,Display from the FilePath
                string pdfPath = App.Locator.Helper.GetPDFFullPath(PdfFileNameWithNonCrossPlatformCharecters);
                bool downloadstaus = await this.DownloadViewBillPDF(pdfPath);

                if (downloadstaus)
                {
                    await this.DisplayPDF(pdfPath);
                }
                else
                {
                    // A failed download leaves PdfFilePahth unchanged and keeps the page open
                    // behind this alert.
                    await this.ShowAlertDialog("Bill not available yet.");
                }
            }
        }

        /// <summary>
        /// Displays the PDF
        /// </summary>
        /// <param name="path">path parameter</param>
        /// <returns>PDF view</returns>
        private async Task DisplayPDF(string path)
        {
            // Only an existing file is published to the view. A null path or a missing file shows
            // PDFNotFound and leaves the previous path in place.
            if (path != null && System.IO.File.Exists(path))
            {
                this.IspdfActivityInProgress = false;
                this.PdfFilePahth = path;
            }
            else
            {
                // Cleared before the alert is awaited, so the busy state ends while the dialog is
                // still open.
                this.IspdfActivityInProgress = false;
                await this.ShowAlertDialog(AppResources.PDFNotFound, Constants.AlertTitle);
            }

            this.IspdfActivityInProgress = false;
        }
    }
}
