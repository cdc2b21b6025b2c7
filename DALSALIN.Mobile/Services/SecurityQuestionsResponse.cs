/*
 * CamelCase list of security questions offered during account creation.
 */
using DALSALIN.Mobile.Models;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class SecurityQuestionsResponse
    {
        public List<CreateAccountSecurityQuestionInfo> securityQuestions { get; set; }
    }
}
