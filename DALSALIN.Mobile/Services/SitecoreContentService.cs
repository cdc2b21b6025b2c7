/*
 * Builds the app's Sitecore content model from Sitecore JSON results and keeps it in the Content
 * property. GetContentAsync serves the in-memory model first. If required outage or
 * payment-arrangement content is missing, it tries the local cache and then the JSON embedded in
 * the assembly. LoadAndStoreServerBasedContentAsync fetches the main, outage-map and
 * payment-arrangement results through SitecoreRestService, merges them into one model and writes
 * it to the cache. Server and embedded JSON both pass through MapToSitecoreRepoModel, which routes
 * each result by its TemplateName and links FAQ categories, topics and questions by parent IDs.
 * The storm and OMS outage loaders fetch their own items without touching Content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using DALSALIN.Mobile.Models.Sitecore;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace DALSALIN.Mobile.Services
{
    public class SitecoreContentService : ISitecoreContentService
    {
        /// <summary>
        /// Each model stored by StoreSitecoreContentInCache expires five days after that insert.
        /// </summary>
        private TimeSpan _cacheExpiration = TimeSpan.FromDays(5);
        private ICache _cache;
        private ISitecoreRestService _sitecoreRestService;

        /// <summary>
        /// Current model shared by the loaders here: GetContentAsync,
        /// GenerateStaticSitecoreContentAsync, NoSitecoreDataAlreadyInCache and
        /// LoadAndStoreServerBasedContentAsync all replace it, and a failed embedded load leaves it
        /// unchanged.
        /// </summary>
        public SiteCoreRepositoryModel Content { get; private set; }

        public SitecoreContentService(IRequestProvider requestProvider)
        {
            // ICache is resolved from the default SimpleIoc container, so it must be registered
            // before this service is constructed; that same instance is handed to the REST
            // service.
            _cache = SimpleIoc.Default.GetInstance<ICache>();
            _sitecoreRestService = new SitecoreRestService(requestProvider, _cache);
        }

        public async Task<SiteCoreRepositoryModel> GetContentAsync()
        {
            // Content counts as usable only when it exists, has outage tracker status text and
            // holds at least one payment-arrangement selection; a null selection list fails the
            // Count > 0 test just like an empty one.
            if (Content == null || string.IsNullOrWhiteSpace(Content.OutageMapItem?.OutageTrackerStatus1Text) || !(Content.PaymentArrangementItem?.PaymentArrangementSelections?.Count > 0))
            {
                // This call overwrites Content with whatever the cache holds, possibly null, and
                // returns true when nothing was cached.
                var canRemoveCache = await NoSitecoreDataAlreadyInCache();
                // The embedded JSON is loaded when the cache was empty, or the cached model lacks
                // status text or has an empty selection list; a null selection list compares
                // unequal to 0 here, so on its own it does not cause the fallback.
                if (canRemoveCache || string.IsNullOrWhiteSpace(Content.OutageMapItem?.OutageTrackerStatus1Text) || Content.PaymentArrangementItem?.PaymentArrangementSelections?.Count == 0)
                {
                    Content = await GenerateStaticSitecoreContentAsync();
                }
            }

            return Content;
        }

        public async Task<bool> LoadAndStoreServerBasedContentAsync()
        {
            var data = await _sitecoreRestService.GetSitecoreContentFromServerAsync(@"testid");
            // Only a successful main fetch produces a model; a null result returns false and
            // leaves Content and the cache as they were.
            if (data != null)
            {
                var sitecoreRepoModel = new SiteCoreRepositoryModel();
                sitecoreRepoModel = MapToSitecoreRepoModel(data);

                // The outage map and payment arrangement come from separate queries, and each
                // replaces its section only when its query returned at least one result; otherwise
                // the section mapped from the main content stays.
                var outageMapData = await _sitecoreRestService.GetSitecoreOutageMapFromServerAsync();
                if (outageMapData != null && outageMapData.Results != null && outageMapData.Results.Count > 0)
                {
                    // Only the OutageMapItem of this second full mapping is kept; the rest of that
                    // model is discarded.
                    sitecoreRepoModel.OutageMapItem = MapToSitecoreRepoModel(outageMapData).OutageMapItem;
                }

                var paymentArrangmentData = await _sitecoreRestService.GetSitecorePaymentArrangementContentFromServerAsync();
                if(paymentArrangmentData != null && paymentArrangmentData.Results != null && paymentArrangmentData.Results.Count > 0)
                {
                    sitecoreRepoModel.PaymentArrangementItem = MapToSitecoreRepoModel(paymentArrangmentData).PaymentArrangementItem;
                }

                // StoreSitecoreContentInCache sets usesStaticContent back to false and restamps
                // lastUpdated on this same instance, so the stored model and Content both end up
                // flagged as not static.
                sitecoreRepoModel.usesStaticContent = true;
                sitecoreRepoModel.lastUpdated = DateTime.Now;
                await StoreSitecoreContentInCache(sitecoreRepoModel);
                // Content is replaced only after the cache write completes; an exception from the
                // cache propagates before this assignment.
                Content = sitecoreRepoModel;

                return true;
            }

            return false;

        }

        public async Task<bool> LoadStormBasedContentAsync()
        {
            try
            {
                var data = await _sitecoreRestService.GetSitecoreOutageMapFromServerAsync();
                // Returns true whenever the outage-map query has results, even if none of them is
                // an Outage Map item; the mapped item is published through
                // App.SitecoreOutageMapItem and the Storm message rather than returned.
                if (data?.Results?.Count > 0)
                {
                    GetSitecoreStormModel(data);
                    return true;
                }
                return false;
            }
            catch(Exception ex)
            {
                // Any failure here, including one raised while sending the Storm message, is
                // logged and reported as false.
                App.Telemetry.Error(@"Error loading model from static content ", ex, GetType(), nameof(LoadStormBasedContentAsync));
                return false;
            }
        }

        public async Task<OmsOutagePageItem> LoadAndStoreOmsOutageContentAsync()
        {
            OmsOutagePageItem sitecoreOmsOutageModel = null;

            var data = await _sitecoreRestService.GetSitecoreOmsOutageFromServerAsync();
            // Returns null when the request failed or brought no results; otherwise the first Text
            // item, or a default item when no result matched.
            if (data != null && data.Results != null && data.Results.Count > 0)
            {
                sitecoreOmsOutageModel = new OmsOutagePageItem();
                sitecoreOmsOutageModel = MapToSitecoreOMSOutageModel(data);
            }

            return sitecoreOmsOutageModel;
        }

        public async Task<SiteCoreRepositoryModel> GenerateStaticSitecoreContentAsync()
        {
            try
            {
                var assembly = typeof(SitecoreContentService).GetTypeInfo().Assembly;

                // The backup content is an embedded resource under this manifest name; if it is
                // absent, GetManifestResourceStream returns null, the StreamReader constructor
                // throws, and the catch logs it.
                Stream stream = assembly.GetManifestResourceStream(@"DALSALIN.Mobile.SitecoreContent.SitecoreBackupContent.json");
                SitecoreDTO data = new SitecoreDTO();
                SiteCoreRepositoryModel sitecoreRepoModel = new SiteCoreRepositoryModel();
                string contents;
                using (var reader = new System.IO.StreamReader(stream))
                {
                    contents = await reader.ReadToEndAsync();
                    string fileContent = contents;
                    // Deserialization runs through Task.Run on a thread-pool thread, keeping the
                    // parse off the caller's thread.
                    data = await Task.Run(() => JsonConvert.DeserializeObject<SitecoreDTO>(fileContent));
                    // The embedded file is parsed as the same SitecoreDTO shape as the server
                    // response, so it goes through the same mapper.
                    sitecoreRepoModel = MapToSitecoreRepoModel(data);
                    sitecoreRepoModel.usesStaticContent = true;
                    sitecoreRepoModel.lastUpdated = DateTime.Now;
                }
                
                // This result is not written to the cache; it is held only in Content.
                Content = sitecoreRepoModel;
                return sitecoreRepoModel;
            }
            catch(Exception excp)
            {
                // On any failure Content keeps its previous value and the caller receives null.
                App.Telemetry.Error(@"Error loading model from static content ", excp, GetType(), nameof(GenerateStaticSitecoreContentAsync));
                return null;
            }
        }

        /// <summary>
        /// Each single-page template overwrites its property, so with duplicates the last matching
        /// item in Results wins. List templates accumulate in Results order, and template names not
        /// listed below are ignored. Any exception, such as a failed deserialization, is logged and
        /// yields null.
        /// </summary>
        private SiteCoreRepositoryModel MapToSitecoreRepoModel(SitecoreDTO data)
        {
            try
            {
                SiteCoreRepositoryModel sitecoreRepoModel = new SiteCoreRepositoryModel();
                // FAQPageItem and PaymentArrangementItem are created up front so the steps after
                // the loop can fill them even when no FAQPage item or selection is present.
                sitecoreRepoModel.FAQPageItem = new FAQPageItem();
                sitecoreRepoModel.FAQPageItem.MobHelpCenterCategory = new List<MobHelpCenterCategory>();
                sitecoreRepoModel.PaymentArrangementItem = new PaymentArrangementItem();

                List<MobHelpCenterCategory> unsortedHelpCenter = new List<MobHelpCenterCategory>();
                List<MobFAQTopicCategory> unsortedFAQTopic = new List<MobFAQTopicCategory>();
                List<MobFAQuestion> unsortedQuestions = new List<MobFAQuestion>();
                List<PaymentArrangementSelection> unsortedPaymentSelections = new List<PaymentArrangementSelection>();
                foreach (Newtonsoft.Json.Linq.JObject item in data.Results)
                {
                    //Parse Template Type
                    var templateType = (string)item.SelectToken(@"TemplateName");
                    // A missing TemplateName casts to null, which matches no case.
                    switch (templateType)
                    {
                        case @"HomePage":
                            sitecoreRepoModel.HomePageItem = new HomePageItem();
                            sitecoreRepoModel.HomePageItem = JsonConvert.DeserializeObject<HomePageItem>(item.ToString());
                            break;
                        
                        case @"StartSvcLandingPage":
                            sitecoreRepoModel.StartSvcLandingPageItem = new StartSvcLandingPageItem();
                            sitecoreRepoModel.StartSvcLandingPageItem = JsonConvert.DeserializeObject<StartSvcLandingPageItem>(item.ToString());
                            break;
                        
                        case @"MobileErrorMessages":
                            sitecoreRepoModel.MobileErrorMessagesItem = new MobileErrorMessagesItem();
                            sitecoreRepoModel.MobileErrorMessagesItem = JsonConvert.DeserializeObject<MobileErrorMessagesItem>(item.ToString());
                            break;
                        
                        case @"BillingDetailPage":
                            sitecoreRepoModel.BillingDetailPageItem = new BillingDetailPageItem();
                            sitecoreRepoModel.BillingDetailPageItem = JsonConvert.DeserializeObject<BillingDetailPageItem>(item.ToString());
                            break;
                        
                        case @"ContactUs":
                            sitecoreRepoModel.MobContactPageItem = new MobContactPageItem();
                            sitecoreRepoModel.MobContactPageItem = JsonConvert.DeserializeObject<MobContactPageItem>(item.ToString());
                            break;
                        
                        case @"FAQPage":
                            // Replaces the placeholder created above; MapFAQContent rebuilds its
                            // category list after the loop in either case.
                            sitecoreRepoModel.FAQPageItem = JsonConvert.DeserializeObject<FAQPageItem>(item.ToString());
                            break;
                        
                        case @"MobHelpCenterCategory":
                            unsortedHelpCenter.Add(JsonConvert.DeserializeObject<MobHelpCenterCategory>(item.ToString()));
                            break;
                        
                        case @"MobFAQTopicCategory":
                            unsortedFAQTopic.Add(JsonConvert.DeserializeObject<MobFAQTopicCategory>(item.ToString()));
                            break;

                        case @"MobFAQQuestion":
                        // Both question templates deserialize into the same MobFAQuestion type.
                        case @"MobFAQQuestionWithLink":
                            unsortedQuestions.Add(JsonConvert.DeserializeObject<MobFAQuestion>(item.ToString()));
                            break;
                        
                        case @"Outage Map":
                            // Everything from a '<' to the nearest '>' is stripped from the
                            // serialized JSON text before parsing, so markup is removed from every
                            // field; for example "<p>Power out</p>" becomes "Power out". The dot
                            // does not match newlines, so a tag split across lines stays.
                            string jsonString = Regex.Replace(item.ToString(), "<.*?>", String.Empty);
                            sitecoreRepoModel.OutageMapItem = JsonConvert.DeserializeObject<OutageMapItem>(jsonString);
                            break;
                        
                        case @"PA Schedule Selector":
                            unsortedPaymentSelections.Add(JsonConvert.DeserializeObject<PaymentArrangementSelection>(item.ToString()));
                            break;
                        
                        case @"PartialApplication":
                            sitecoreRepoModel.PartialStartServiceApplicationItem = new PartialStartServiceApplicationItem();
                            sitecoreRepoModel.PartialStartServiceApplicationItem = JsonConvert.DeserializeObject<PartialStartServiceApplicationItem>(item.ToString());
                            break;
                    }
                }

                // The hierarchy is built only after the loop because questions, topics and
                // categories can appear in Results in any order.
                sitecoreRepoModel.FAQPageItem = MapFAQContent(sitecoreRepoModel.FAQPageItem, unsortedHelpCenter, unsortedFAQTopic, unsortedQuestions);
                // Selections keep their order from Results; no sorting is applied.
                sitecoreRepoModel.PaymentArrangementItem.PaymentArrangementSelections = unsortedPaymentSelections;
                return sitecoreRepoModel;
            }
            catch(Exception ex)
            {
                App.Telemetry.Error(@"Error mapping JSON to SitecoreRepository Model: ", ex, GetType(), nameof(MapToSitecoreRepoModel));
                return null;
            }
        }

        /// <summary>
        /// Returns the first Outage Map item, stores it in App.SitecoreOutageMapItem and sends the
        /// Storm message when ShowLandingAlert is set. With no such item, an empty OutageMapItem
        /// comes back and nothing is published. A result without TemplateName makes Equals throw,
        /// which is logged and yields null.
        /// </summary>
        public OutageMapItem GetSitecoreStormModel(SitecoreDTO data)
        {
            try
            {
                OutageMapItem sitecoreStormModel = new OutageMapItem();
                foreach (Newtonsoft.Json.Linq.JObject moboutageMapItem in data.Results)
                {
                    if (((string)moboutageMapItem.SelectToken(@"TemplateName")).Equals(@"Outage Map"))
                    {
                        var outageMapItem = JsonConvert.DeserializeObject<OutageMapItem>(moboutageMapItem.ToString());
                        App.SitecoreOutageMapItem = outageMapItem;
                        if (outageMapItem.ShowLandingAlert != null)
                        {
                            // Subscribers to the Storm message receive this service instance as
                            // the sender.
                            MessagingCenter.Send(this, @"Storm");
                        }
                        return outageMapItem;
                    }
                }
                return sitecoreStormModel;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(@"Error mapping JSON to SitecoreRepository Model: ", ex, GetType(), @"GetSitecoreStormModel");
                return null;
            }
        }

        private OmsOutagePageItem MapToSitecoreOMSOutageModel(SitecoreDTO data)
        {
            try
            {
                if (data != null && data.Results != null)
                {
                    // This default, marked non-static and stamped now, is returned only when no
                    // Text item exists; a matching item replaces it entirely, so those two fields
                    // then come from the JSON.
                    OmsOutagePageItem outageItem = new OmsOutagePageItem { usesStaticContent = false, lastUpdated = DateTime.Now };
                    foreach (Newtonsoft.Json.Linq.JObject item in data.Results)
                    {
                        if (((string)item.SelectToken(@"TemplateName")).Equals(@"Text"))
                        {
                            outageItem = JsonConvert.DeserializeObject<OmsOutagePageItem>(item.ToString());
                            // Only the first Text item is used.
                            break;
                        }
                    }
                    return outageItem;
                }

                return null;
            }
            catch (Exception ex)
            {
                App.Telemetry.Error(@"Error mapping JSON to SitecoreRepository Model: ", ex, GetType(), nameof(MapToSitecoreOMSOutageModel));
                return null;
            }
        }

        /// <summary>
        /// Attaches a question to a topic when the question's ParentID equals the topic's ItemID,
        /// and a topic to a category the same way. Every category is kept even with no topics,
        /// while topics and questions with no matching parent are dropped. Example: category ItemID
        /// A, topic ParentID A with ItemID B, and a question with ParentID B give A → [B] → [that
        /// question].
        /// </summary>
        private FAQPageItem MapFAQContent(FAQPageItem fAQPageItemData, List<MobHelpCenterCategory> unsortedHelpCenter, List<MobFAQTopicCategory> unsortedFAQTopic, List<MobFAQuestion> unsortedQuestions)
        {
            fAQPageItemData.MobHelpCenterCategory = new List<MobHelpCenterCategory>();

            foreach (MobHelpCenterCategory helpCenterCategory in unsortedHelpCenter)
            {
                helpCenterCategory.MobFAQTopicCategory = new List<MobFAQTopicCategory>();
                foreach (MobFAQTopicCategory faqTopic in unsortedFAQTopic)
                {
                    // Each topic's question list is reset and refilled on every category pass; the
                    // same topic objects are reused, so the final lists are identical, at a cost
                    // of categories × topics × questions comparisons.
                    faqTopic.MobFAQuestion = new List<MobFAQuestion>();
                    foreach (MobFAQuestion questionItem in unsortedQuestions)
                    {
                        if (questionItem.ParentID == faqTopic.ItemID)
                        {
                            faqTopic.MobFAQuestion.Add(questionItem);
                        }
                    }
                    if (faqTopic.ParentID == helpCenterCategory.ItemID)
                    {
                        helpCenterCategory.MobFAQTopicCategory.Add(faqTopic);
                    }
                }
                fAQPageItemData.MobHelpCenterCategory.Add(helpCenterCategory);
            }

            return fAQPageItemData;
        }

        /// <summary>
        /// Mutates the given model before storing it, so the caller's instance also ends up with
        /// usesStaticContent false and the new timestamp. Returns true whenever the insert
        /// completes; a failing insert throws to the caller.
        /// </summary>
        public async Task<bool> StoreSitecoreContentInCache(SiteCoreRepositoryModel model)
        {
            model.lastUpdated = DateTime.Now;
            model.usesStaticContent = false;
            await _cache.InsertObject(GlobalSetting.Instance.SitecoreLocalCacheKey, model, _cacheExpiration);
            return true;
        }

        /// <summary>
        /// Besides answering the question, this replaces Content with the cached model or null;
        /// GetContentAsync depends on that side effect.
        /// </summary>
        private async Task<bool> NoSitecoreDataAlreadyInCache()
        {
            Content = await _cache.GetObject<SiteCoreRepositoryModel>(GlobalSetting.Instance.SitecoreLocalCacheKey);
            return Content == null;
        }
    }
}
