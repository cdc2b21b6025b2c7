/*
 * Backs the FAQ page with the shared help-center content. At load it resets every question's
 * display text, hides answers and marks questions that have a link to open in a web view, then
 * shows up to the questions ordered 1 to 3 per topic for each category. Search rebuilds the
 * category list with only the matching questions, highlights matching words, and shows a
 * no-results state with a web-page command when nothing matches. Tapping a category goes to the
 * results page by name, and links open in an in-app web view or an external browser.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Enums;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models.Sitecore;
using Xamarin.Forms;


namespace DALSALIN.Mobile.ViewModels
{
    /// <summary>
    /// Raises OpenWebViewDelegate for a sender; the null check makes the call a no-op when nothing
    /// has subscribed.
    /// </summary>
    internal class FAQEvent
    {
        public event FAQAnswerOnWebViewDelegate OpenWebViewDelegate;

        public void OpenWebView(object sender)
        {
            if (OpenWebViewDelegate != null)
            {
                this.OpenWebViewDelegate.Invoke(sender);
            }
        }
    }

    public class FAQPageViewModel : ExtendedViewModelBase
    {
        IHelper _helper;

        /// <summary>
        /// Only TopThreeMode is set or handled in this class.
        /// </summary>
        private FAQViewMode _FAQViewMode { get; set; }

        public RelayCommand<object> TapFAQResultsCommand { get; set; }

        public RelayCommand<object> NoResultsCommand { get; set; }

        /// <summary>
        /// Used as the case-insensitive search term by Search and must be non-null when Search
        /// runs.
        /// </summary>
        public string SearchText { get; set; }

        private FAQPageItem _FAQmodel = new FAQPageItem();

        private ObservableCollection<MobHelpCenterCategory> _HelpCenterCategories = new ObservableCollection<MobHelpCenterCategory>();

        public ObservableCollection<MobHelpCenterCategory> HelpCenterCategories
        {
            get { return _HelpCenterCategories; }
            set { this.Set(ref _HelpCenterCategories, value); }
        }

        public FAQPageItem FAQmodel
        {
            get { return _FAQmodel; }
            set { this.Set(ref _FAQmodel, value); }
        }

        private bool _NoSearchResults;
        public bool NoSearchResults
        {

            get { return _NoSearchResults; }

            set { this.Set(ref _NoSearchResults, value); }

        }

        

        public FAQPageViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IHelper helper)
            :base(navigationService, dialogService)
        {
            this._helper = helper;
            InitViewModel();
        }

        public FAQPageViewModel InitViewModel()
        {
            ResetContent();
            return this;
        }

        public void ResetContent()
        {
            //Set the category to top three
            FAQmodel = FormatFAQs(App.SitecoreContent.FAQPageItem);

            _FAQViewMode = FAQViewMode.TopThreeMode;

            FilterFAQView(_FAQViewMode);

            // Set after filtering, so the no-results link command exists even before any search
            // runs.
            FAQmodel.NoResultsCommand = new RelayCommand<object>(async (obj) => await NavigateToWebPage(obj));

            NoSearchResults = false;
        }

        private FAQPageItem FormatFAQs(FAQPageItem fAQPageItem)
        {
            foreach (MobHelpCenterCategory cat in fAQPageItem.MobHelpCenterCategory)
            {
                foreach (MobFAQTopicCategory topicCat in cat.MobFAQTopicCategory)
                {
                    foreach (MobFAQuestion question in topicCat.MobFAQuestion)
                    {
                        question.FormattedQuestion = question.QuestionTitle;
                        question.FormattedAnswer = question.Answer;

                        // Only questions with a non-empty Link are flagged to open in a web view.
                        question.ShouldOpenWebView = !string.IsNullOrEmpty(question.Link) ? true : false;
                        // Answers start collapsed; Search makes an answer visible only when the
                        // answer text matches.
                        question.IsAnsVisible = false;
                    }
                }
            }

            return fAQPageItem;
        }

        public void FilterFAQView(FAQViewMode mode)
        {
            // Any other mode leaves HelpCenterCategories unchanged.
            if (mode == FAQViewMode.TopThreeMode)
            {
                HelpCenterCategories = FilterTopThree();
            }
        }

        public void Search()
        {
            // Builds new category objects but adds the same question objects, so the formatting
            // set here also changes the questions held in FAQmodel.
            ObservableCollection<MobHelpCenterCategory> filteredCategories = new ObservableCollection<MobHelpCenterCategory>();
            bool _ResultsFound = false;

            //iterate FAQs
            foreach (MobHelpCenterCategory cat in FAQmodel.MobHelpCenterCategory)
            {
                MobHelpCenterCategory helpCenterCat = new MobHelpCenterCategory();
                helpCenterCat.Name = cat.Name;
                helpCenterCat.CategoryIconDescription = cat.CategoryIconDescription;
                helpCenterCat.MobFAQTopicCategory = new List<MobFAQTopicCategory>();

                MobFAQTopicCategory topicCat = new MobFAQTopicCategory();
                // All matches across a category's topics are merged into this one synthetic topic.
                topicCat.Name = "Search Results:";
                topicCat.MobFAQuestion = new List<MobFAQuestion>();

                bool HelpFound = false;

                //iterate topic categories
                foreach (MobFAQTopicCategory topicCategory in cat.MobFAQTopicCategory)
                {
                    foreach (MobFAQuestion question in topicCategory.MobFAQuestion)
                    {
                        bool _ShouldAddResult = false;

                        // Formatting is reset first, so highlights and open answers from an
                        // earlier search do not carry over to questions that no longer match.
                        question.FormattedQuestion = question.QuestionTitle;
                        question.FormattedAnswer = question.Answer;
                        question.IsAnsVisible = false;

                        //if question matches
                        if (question.QuestionTitle.ToUpper().Contains(SearchText.ToUpper()))
                        {
                            //add to results
                            question.FormattedQuestion = GetFormattedString(question.QuestionTitle, SearchText);
                            _ShouldAddResult = true;
                        }
                        //if answer matches, show the answer
                        if (!string.IsNullOrEmpty(question.Answer) && question.Answer.ToUpper().Contains(SearchText.ToUpper()))
                        {
                            question.FormattedAnswer = GetFormattedString(question.Answer, SearchText);
                            question.IsAnsVisible = true;
                            _ShouldAddResult = true;
                        }

                        //if there is a match
                        if (_ShouldAddResult)
                        {
                            topicCat.MobFAQuestion.Add(question);
                            HelpFound = true;
                        }
                    }//end of inner for each
                }// end of outer for each

                // Categories with no matching question are left out of the results entirely.
                if (HelpFound)
                {
                    helpCenterCat.MobFAQTopicCategory.Add(topicCat);
                    helpCenterCat.TapFAQResultsCommand = new RelayCommand<object>(async (obj) => await NavigateToFAQResultsPageAsync(obj));
                    filteredCategories.Add(helpCenterCat);
                    _ResultsFound = true;
                }
            }

            if (!_ResultsFound)
            {
                // The list is already empty when there are no results; the no-results command is
                // rebuilt and the flag shows the no-results state.
                filteredCategories.Clear();
                FAQmodel.NoResultsCommand = new RelayCommand<object>(async (obj) => await NavigateToWebPage(obj));
                NoSearchResults = true;
            }
            else
                NoSearchResults = false;

            // Replacing the whole collection raises one property change instead of many item
            // changes.
            HelpCenterCategories = filteredCategories;
        }

        public async Task NavigateToFAQResultsPageAsync(object obj)
        {
            // The command parameter must be a string, the category name passed as the navigation
            // parameter.
            string catName = (string)obj;
            await this.navigationService.NavigateToAsync("FAQResultsPage", catName);
        }

        /// <summary>
        /// Used as an event handler (async void): the sender must be a View whose BindingContext is
        /// exactly a MobFAQuestion, and other binding types are ignored.
        /// </summary>
        public static async void OpenAnswerOnWebView(object sender)
        {
            View senderView = (View)sender;
            if (senderView != null)
            {
                var question = senderView.BindingContext;
                if (question.GetType() == typeof(MobFAQuestion))
                {
                    MobFAQuestion selectedQuestion = (MobFAQuestion)question;
                    if (selectedQuestion.Link != null)
                    {
                        // Every "/sitecore/" in the base endpoint is removed and the question's
                        // Link is appended directly, with no separator added.
                        await OpenFAQWebViewWithURLAsync(GlobalSetting.Instance.SitecoreBaseEndpoint.Replace("/sitecore/", "") + selectedQuestion.Link);
                    }
                }
            }
        }

        public static async Task OpenFAQWebViewWithURLAsync(string url)
        {
            await App.Locator.Navigation.NavigateToAsync("FAQWebViewPage", url);
        }

        public async Task NavigateToWebPage(object obj)
        {
            string url = (string)obj;
            // The URL is normalised to https by the locator's helper, then opened through the
            // injected helper.
            var getFormattedUrl = App.Locator.Helper.FormatURlWithHttps(url);
            await _helper.OpenUrlAsync(getFormattedUrl);
        }

        private FormattedString GetFormattedString(string input, string searchText)
        {
            // Splits on single spaces. Each word becomes a span followed by a one-space span, so
            // the result ends with a trailing space.
            var words = input.Split(' ');
            FormattedString formattedInput = new FormattedString();
            foreach (var word in words)
            {
                Span span = new Span();
                span.Text = word;
                // Highlighting is per word. For search "pay", the words "pay" and "autopay." are
                // both highlighted, but a multi-word term such as "pay my" matches the sentence
                // and highlights no single word.
                if (word.ToUpper().Contains(searchText.ToUpper()))
                {
                    span.BackgroundColor = Color.MediumAquamarine;
                }
                Span sp = new Span();
                sp.Text = " ";

                formattedInput.Spans.Add(span);
                formattedInput.Spans.Add(sp);
            }
            return formattedInput;
        }

        /// <summary>
        /// Wraps the title and the answer each in a single black span and returns the same question
        /// object it changed.
        /// </summary>
        private MobFAQuestion SetFormattedContent(MobFAQuestion quest)
        {
            //set the formatted content for the Category
            //Question
            FormattedString qStringWrapper = new FormattedString();
            Span qSpanWrapper = new Span();

            qSpanWrapper.Text = quest.QuestionTitle;
            qSpanWrapper.ForegroundColor = Color.Black;

            qStringWrapper.Spans.Add(qSpanWrapper);

            quest.FormattedQuestion = qStringWrapper;

            //answer
            FormattedString aStringWrapper = new FormattedString();
            Span ASpanWrapper = new Span();

            ASpanWrapper.Text = quest.Answer;
            ASpanWrapper.ForegroundColor = Color.Black;

            aStringWrapper.Spans.Add(ASpanWrapper);

            quest.FormattedAnswer = aStringWrapper;

            return quest;
        }

        private ObservableCollection<MobHelpCenterCategory> FilterTopThree()
        {
            ObservableCollection<MobHelpCenterCategory> _filteredFaqs = new ObservableCollection<MobHelpCenterCategory>();
            //iterate FAQs
            foreach (MobHelpCenterCategory cat in FAQmodel.MobHelpCenterCategory)
            {
                MobHelpCenterCategory helpCenterCat = new MobHelpCenterCategory();
                helpCenterCat.Name = cat.Name;
                helpCenterCat.CategoryIconDescription = cat.CategoryIconDescription;
                helpCenterCat.MobFAQTopicCategory = new List<MobFAQTopicCategory>();

                MobFAQTopicCategory topicCat = new MobFAQTopicCategory();
                // Each category gets one synthetic topic holding the picked questions, even when
                // none are found, unlike Search, which drops empty categories.
                topicCat.Name = "Top Three";
                topicCat.MobFAQuestion = new List<MobFAQuestion>();

                //iterate topic categories
                foreach (MobFAQTopicCategory topicCategory in cat.MobFAQTopicCategory)
                {

                    //iterate questions
                    //find top three
                    //iterate and find number 1
                    foreach (MobFAQuestion question in topicCategory.MobFAQuestion)
                    {

                        if (question.MobQuestionOrder == "1")
                        {
                            topicCat.MobFAQuestion.Add(question);
                        }
                    }

                    //iterate and find number 2
                    foreach (MobFAQuestion question in topicCategory.MobFAQuestion)
                    {

                        if (question.MobQuestionOrder == "2")
                        {
                            
                            topicCat.MobFAQuestion.Add(question);
                        }

                    }

                    //iterate and find number3
                    foreach (MobFAQuestion question in topicCategory.MobFAQuestion)
                    {

                        if (question.MobQuestionOrder == "3")
                           
                        {
                            topicCat.MobFAQuestion.Add(question);
                        }
                    }
                }

                helpCenterCat.MobFAQTopicCategory.Add(topicCat);
                helpCenterCat.TapFAQResultsCommand = new RelayCommand<object>(async (obj) => await NavigateToFAQResultsPageAsync(obj));
                _filteredFaqs.Add(helpCenterCat);
            }

            return _filteredFaqs;
        }
    }
}
