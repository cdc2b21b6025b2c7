/*
 * The questions a user has already chosen, each with its sequence number, together with a Summary
 * object from the DTO namespace.
 */
using DALSALIN.Mobile.Services.DTO;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class SelectedSecurityQuestion
    {
        public int sequence { get; set; }
        public string question { get; set; }
    }

    public class SelectedSecurityQuestionResponse
    {
        public List<SelectedSecurityQuestion> securityQuestions { get; set; }
        public Summary summary { get; set; }
    }
}
