/*
 * Legacy security-question list; its property name is PascalCase, unlike
 * SecurityQuestionsResponse.
 */
using DALSALIN.Mobile.Models;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class SecurityQuestionsLegacyResponse
    {
        public List<CreateAccountLegacySecurityQuestionInfo> SecurityQuestions { get; set; }
    }
}
