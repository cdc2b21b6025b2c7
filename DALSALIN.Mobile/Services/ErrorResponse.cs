namespace DALSALIN.Mobile.Services
{
    /// <summary>
    /// Error body the micro API sends with a non-success status: {"code":N,"message":"..."}
    /// </summary>
    public class ErrorResponse
    {
        public int Code { get; set; }
        public string Message { get; set; }
    }
}
