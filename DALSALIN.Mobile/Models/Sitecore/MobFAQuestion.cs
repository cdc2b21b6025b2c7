using Xamarin.Forms;

#pragma warning disable
namespace DALSALIN.Mobile.Models.Sitecore
{
    /// <summary>
    /// A FAQ question with its answer
    /// </summary>
	public class MobFAQuestion
	{
        public string ParentID { get; set; }
        public string QuestionTitle { get; set; }

        public string Answer { get; set; }
        /// <summary>
        /// These hold the parent category and topic as strings, not the objects of the same names.
        /// </summary>
        public string MobHelpCenterCategory { get; set; }
        public string MobFAQTopicCategory { get; set; }
        /// <summary>
        /// A string, so ordering on it compares text: "10" sorts before "2".
        /// </summary>
        public string MobQuestionOrder { get; set; }
        /// <summary>
        /// The link for 'binding' behavoir on dynamic labels.
        /// </summary>
        public string Link { get; set; }
        /// <summary>
        /// If In the case the answer is returned as 'open web view', the user
        /// will be prompted to open the webview/webbrowser.
        /// </summary>
        public bool ShouldOpenWebView { get; set; }
        /// <summary>
        /// Property containing the formatted question
        /// </summary>
        public FormattedString FormattedQuestion { get; set; }
        /// <summary>
        /// Property containing the formatted answer
        /// </summary>
        public FormattedString FormattedAnswer { get; set; }

        /// <summary>Is Answer visile, and or rendered</summary>
        public bool IsAnsVisible { get; set; }
    }
}
