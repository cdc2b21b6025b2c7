namespace DALSALIN.Mobile.Services.Dependency
{
    /// <summary>
    /// application Closed
    /// </summary>
    public interface ICloseApplication
    {
        void closeApplication();
    }
}
