/*
 * Implements IDataStore over HTTP with JSON bodies. Each method calls a single endpoint under
 * api/item on the backend. Write calls return whether the status code was a success, and read
 * calls deserialize the response body with Newtonsoft.Json.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using DALSALIN.Mobile.Models;
using Newtonsoft.Json;

namespace DALSALIN.Mobile
{
    /// <summary>
    /// Data store on App.BackendUrl, keyed by account number; App registers it when UseMockDataStore is off.
    /// </summary>
    public class CloudDataStore : IDataStore<AccountInfo>
    {
        /// <summary>
        /// The trailing slash makes relative paths such as "api/item" append after any path in
        /// BackendUrl instead of replacing its last segment.
        /// </summary>
        private readonly HttpClient client = new HttpClient { BaseAddress = new Uri($"{App.BackendUrl}/") };

        public async Task<bool> AddItemAsync(AccountInfo item)
        {
            var response = await client.PostAsync("api/item", Serialize(item));
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpdateItemAsync(AccountInfo item)
        {
            var response = await client.PutAsync($"api/item/{item.AccountNumber}", Serialize(item));
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> DeleteItemAsync(string id)
        {
            var response = await client.DeleteAsync($"api/item/{id}");
            return response.IsSuccessStatusCode;
        }

        public async Task<AccountInfo> GetItemAsync(string id)
        {
            // GetStringAsync throws HttpRequestException on a non-success status, so a missing
            // item surfaces as an exception and not as null.
            return JsonConvert.DeserializeObject<AccountInfo>(await client.GetStringAsync($"api/item/{id}"));
        }

        public async Task<IEnumerable<AccountInfo>> GetItemsAsync(bool forceRefresh = false)
        {
            // forceRefresh is not read here, and every call fetches the full list.
            return JsonConvert.DeserializeObject<List<AccountInfo>>(await client.GetStringAsync("api/item"));
        }

        private static StringContent Serialize(AccountInfo item)
        {
            return new StringContent(JsonConvert.SerializeObject(item), Encoding.UTF8, "application/json");
        }
    }
}
