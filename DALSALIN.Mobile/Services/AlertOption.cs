using System;

namespace DALSALIN.Mobile.Services
{
    /// <summary>
    /// A button of a platform alert: its text, and what runs when it is picked.
    /// </summary>
    public class AlertOption
    {
        public string Text { get; set; }

        public Action Action { get; set; }

        public void Select()
        {
            Action?.Invoke();
        }
    }
}
