/*
 * Shapes security-question data: each question carries a user id, a sequence, an untyped answer,
 * an update time and a value; a summary counts the questions set and the minimum required, and the
 * update response pairs the two.
 */
namespace DALSALIN.Mobile.Services.DTO
{
	using System;
	using System.Collections.Generic;

	public class SecurityQuestion
	{
		public string userId { get; set; }

		public int sequence { get; set; }

		public object answer { get; set; }

		public DateTime updateTime { get; set; }

    public string value { get; set; }
	}

	public class Summary
	{
		public int securityQuestionsSet { get; set; }

		public int minimumSecurityQuestionsRequired { get; set; }

		public List<object> availableSequences { get; set; }
	}

	public class UpdateSecurityQuestionResponse
	{
		public List<SecurityQuestion> securityQuestions { get; set; }

		public Summary summary { get; set; }
	}
}
