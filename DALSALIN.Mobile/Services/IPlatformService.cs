/*
 * Contract for showing an alert with title, message and an optional options list.
 */
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public interface IPlatformService
    {
        void Alert(string title,string message,List<AlertOption> options=null);
    }

}
