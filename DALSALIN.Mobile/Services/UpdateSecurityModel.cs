namespace DALSALIN.Mobile.Services
{
    /// <summary>
    /// One security question with the user's answer, at its position (sequence) in the user's list.
    /// </summary>
    public class UpdateSecurityModel
    {
        public int sequence { get; set; }

        public string question { get; set; }

        public string answer { get; set; }
    }
}
