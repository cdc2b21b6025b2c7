/*
 * Builds the FAQ categories that a results page binds to, from App.SitecoreContent.FAQPageItem.
 * ResetContent formats every question of that item in place and then narrows HelpCenterCategories
 * to the single category whose Name equals Subject, so Subject has to be set before it runs.
 * Search rebuilds HelpCenterCategories from whatever it currently holds, keeping only questions
 * whose title or answer contains SearchText and highlighting the matching words. Every tap command
 * built here routes to NavigateToWebPage, which opens the tapped link or falls back to the
 * page-wide FAQ website URL.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using DALSALIN.Mobile.Interfaces;
using DALSALIN.Mobile.Models.Sitecore;
using DALSALIN.Mobile.Resx;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace DALSALIN.Mobile.ViewModels
{
    public class FAQResultsPageViewModel : ExtendedViewModelBase
    {
        /// <summary>
        /// ShowAllFAQsForHelpCenterCategory and Search replace this collection with a new instance
        /// through the property setter rather than refilling it, so the view sees a property
        /// change.
        /// </summary>
        private ObservableCollection<MobHelpCenterCategory> _HelpCenterCategories = new ObservableCollection<MobHelpCenterCategory>();
        private readonly IHelper _helper;
        /// <summary>
        /// After ResetContent this is the same FAQPageItem instance held by App.SitecoreContent,
        /// because FormatFAQs edits its argument and returns it.
        /// </summary>
        private FAQPageItem _FAQmodel = new FAQPageItem();
        public RelayCommand<object> TapFAQResultsCommand { get; set; }
        public FAQPageItem FAQmodel
        {
            get { return _FAQmodel; }
            set
            {
                Set(ref _FAQmodel, value);
            }
        }
        public string Subject { get; set; }
        public ObservableCollection<MobHelpCenterCategory> HelpCenterCategories
        {
            get { return _HelpCenterCategories; }
            set
            {
                Set(ref _HelpCenterCategories, value);
            }
        }
        /// <summary>
        /// Must be non-null when Search runs, because it is upper-cased with no null check.
        /// </summary>
        public string SearchText{ get; set; }
        public FAQResultsPageViewModel(IDalsalinNavigationService navigationService, IDialogService dialogService, IHelper helper) : base(navigationService, dialogService)
        {
            _helper = helper;

        }
        public void ResetContent()
        {
            HelpCenterCategories.Clear();
            FAQmodel = FormatFAQs(App.SitecoreContent.FAQPageItem);
            // Reads FAQmodel, so it has to run after the assignment above.
            ShowAllFAQsForHelpCenterCategory();
        }

        /// <summary>
        /// Works in place and returns the same instance. Each category gets a tap command, and each
        /// question's formatted text is reset to its plain title and answer, its answer is
        /// collapsed, and ShouldOpenWebView is set when it has a non-empty Link.
        /// </summary>
        private FAQPageItem FormatFAQs(FAQPageItem fAQPageItem)
        {
            foreach (var item in fAQPageItem.MobHelpCenterCategory)
            {
                // The false argument is MvvmLight's keepTargetAlive, so the command keeps only a
                // weak reference to the lambda's target.
                item.TapFAQResultsCommand = new RelayCommand<object>(async (obj) => 
                {
                    await NavigateToWebPage(obj);
                }, false);
                foreach (var content in item.MobFAQTopicCategory)
                {
                    foreach (var quest in content.MobFAQuestion)
                    {
                        quest.FormattedQuestion = quest.QuestionTitle;
                        quest.FormattedAnswer = quest.Answer;
                        quest.IsAnsVisible = false;
                        quest.ShouldOpenWebView = !string.IsNullOrEmpty(quest.Link);                        
                    }
                }

            }

            return fAQPageItem;

        }

        /// <summary>
        /// Expects the command parameter to be a string link, and a null or empty one falls back to
        /// MobileWebsiteFAQUrl. Both paths pass the URL through FormatURlWithHttps before the
        /// injected helper opens it. A parameter that is not a string makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public async Task NavigateToWebPage(object obj)
        {
            var link = string.Empty;
            if (obj != null)
            {
                link = (string)obj;
            }
            if (link != string.Empty)
            {
                string url = App.Locator.Helper.FormatURlWithHttps(link);
                await _helper.OpenUrlAsync(url);
            }
            else
            {
                string url = App.Locator.Helper.FormatURlWithHttps(App.SitecoreContent.FAQPageItem.MobileWebsiteFAQUrl);
                await _helper.OpenUrlAsync(url);
            }
        }
        /// <summary>
        /// Puts the one category whose Name equals Subject into a new single-item collection and
        /// gives it a fresh tap command. First throws InvalidOperationException when no category
        /// has that name.
        /// </summary>
        private void ShowAllFAQsForHelpCenterCategory()
        {
            var _HelpCenterCategoriesList = new ObservableCollection<MobHelpCenterCategory>();
            MobHelpCenterCategory helpPageItem = FAQmodel.MobHelpCenterCategory.First(n => n.Name == Subject);
            helpPageItem.TapFAQResultsCommand = new RelayCommand<object>(async (obj) => 
            {
                await NavigateToWebPage(obj);
            }, false);
            helpPageItem.MobileWebsiteUrl = FAQmodel.MobHelpCenterCategory.First(n => n.Name == Subject).MobileWebsiteUrl;
            _HelpCenterCategoriesList.Add(helpPageItem);
            HelpCenterCategories = _HelpCenterCategoriesList;
        }

        /// <summary>
        /// For each current category this builds a copy with its name, icon description and website
        /// URL and a new tap command. The question objects are shared, not copied. Matching
        /// questions from all of its topics go under one topic named "All Sections", and categories
        /// with no match are left out.
        /// </summary>
        public void Search()
        {
            var HelpCenterCategoriesList = new ObservableCollection<MobHelpCenterCategory>();
            // Reads the current collection, so a second Search without ResetContent only searches
            // the earlier results.
            foreach (var helppage in _HelpCenterCategories)
            {
                MobHelpCenterCategory mobHelpCenterCategory = new MobHelpCenterCategory();
                mobHelpCenterCategory.Name = helppage.Name;
                mobHelpCenterCategory.CategoryIconDescription = helppage.CategoryIconDescription;
                mobHelpCenterCategory.MobFAQTopicCategory = new List<MobFAQTopicCategory>();
                mobHelpCenterCategory.MobileWebsiteUrl=helppage.MobileWebsiteUrl;
                mobHelpCenterCategory.TapFAQResultsCommand = new RelayCommand<object>(async (obj) => 
                {
                    await NavigateToWebPage(obj);
                }, false);
                MobFAQTopicCategory mobFAQTopicCategory = new MobFAQTopicCategory();
                mobFAQTopicCategory.MobFAQuestion = new List<MobFAQuestion>();
                mobFAQTopicCategory.Name = "All Sections";
                bool IsAnyFaqAdded = false;
                foreach (var faqs in helppage.MobFAQTopicCategory)
                {
                    foreach (var quest in faqs.MobFAQuestion)
                    {
                        // Resets the formatted text and collapsed state first, so highlights and
                        // expanded answers from an earlier search do not carry over.
                        quest.FormattedQuestion = quest.QuestionTitle;
                        quest.FormattedAnswer = quest.Answer;
                        quest.IsAnsVisible = false;
                        bool isAdded = false;
                        // Case-insensitive containment on the title, which is not null-checked,
                        // unlike Answer below. For example, SearchText "card" keeps a question
                        // titled "Lost card" with answer "Call us", with "card" highlighted and
                        // the answer still hidden.
                        if (quest.QuestionTitle.ToUpper().Contains(SearchText.ToUpper()))
                        {
                            quest.FormattedQuestion = GetFormattedString(quest.QuestionTitle, SearchText);
                            isAdded = true;                          
                        }
                        // A match in the answer also sets IsAnsVisible, so that answer shows
                        // expanded, while a match only in the title leaves it collapsed.
                        if (!string.IsNullOrEmpty(quest.Answer) && quest.Answer.ToUpper().Contains(SearchText.ToUpper()))
                        {
                            quest.FormattedAnswer = GetFormattedString(quest.Answer, SearchText);
                            quest.IsAnsVisible = true;
                            isAdded = true;
                        }

                        if (isAdded)
                        {
                            mobFAQTopicCategory.MobFAQuestion.Add(quest);
                            IsAnyFaqAdded = true;
                        }
                    }
                }
                if (IsAnyFaqAdded)
                {
                    mobHelpCenterCategory.MobFAQTopicCategory.Add(mobFAQTopicCategory);
                    HelpCenterCategoriesList.Add(mobHelpCenterCategory);
                }

            }
            HelpCenterCategories = HelpCenterCategoriesList;
        }

        /// <summary>
        /// Splits on single spaces and emits one span per word, each followed by a space span, and
        /// highlights the words that contain searchText regardless of case. For "Pay your bill"
        /// with "BILL" the spans are "Pay", " ", "your", " ", "bill", " ", and only "bill" gets the
        /// MediumAquamarine background. Consecutive spaces in the input produce empty word spans.
        /// </summary>
        private FormattedString GetFormattedString(string input, string searchText)
        {
            var words = input.Split(' ');
            var formattedString = new FormattedString();
            foreach (var item in words)
            {
                Span span = new Span();
                span.Text = item;
                if (item.ToUpper().Contains((searchText.ToUpper())))
                {
                    span.BackgroundColor = Color.MediumAquamarine;
                }
                Span space = new Span();
                space.Text = " ";
                formattedString.Spans.Add(span);
                formattedString.Spans.Add(space);

            }
            return formattedString;
        }

        /// <summary>
        /// Replaces the question's formatted title and answer with one black span each, holding the
        /// plain text, and returns the same question object.
        /// </summary>
        private MobFAQuestion SetFormattedContent(MobFAQuestion quest)
        {
            FormattedString formattedString = new FormattedString();
            Span title = new Span();
            title.Text = quest.QuestionTitle;
            title.ForegroundColor = Color.Black;
            formattedString.Spans.Add(title);
            quest.FormattedQuestion = formattedString;

            FormattedString answerString = new FormattedString();
            Span content = new Span();
            content.Text = quest.Answer;
            content.ForegroundColor = Color.Black;
            answerString.Spans.Add(content);
            quest.FormattedAnswer = answerString;

            return quest;
        }
    }
}
