/*
 * Holds the list of personal identifier entries returned by the service.
 */
using DALSALIN.Mobile.Models;
using System.Collections.Generic;

namespace DALSALIN.Mobile.Services
{
    public class PersonalIdentifierTypesResponse
    {
        public List<PersonalIdentifierInfo> identifiers { get; set; }
    }
}
