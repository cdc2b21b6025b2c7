/*
 * Question and answer pair, held by ProfileInfo as SecurityQuestionAndAnswer.
 */
namespace DALSALIN.Mobile.Models
{
    public class SecurityQuestionInfo
    {
        public string Answer { get; set; }
        public string Question { get; set; }
    }
}
