/*
 * Wraps one HttpClient to call a remote service with GET requests only: each method appends a path
 * to the base address, awaits the response and reads its body as JSON into DTOs or a string.
 * Failures are handled in three ways: login returns a UserDTO carrying an error payload, the two
 * list calls throw HttpRequestException, and register and verify parse the body whatever the
 * status code.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using TaskParallel = System.Threading.Tasks;
using Newtonsoft.Json;

namespace sollelor.mobile.mbd
{
    public class MBDWebClient
    {
        HttpClient client;
        public MBDWebClient()
        {
            client = new HttpClient();
            client.BaseAddress = new Uri(Environment.GetEnvironmentVariable("MBD_SERVICE_URL") ?? "http://service.example/");
        }

        public async System.Threading.Tasks.Task<UserDTO> LoginAsync(UserDTO data)
        {
            // Username and password are escaped as separate path segments, so a '/' in either
            // becomes %2F and cannot add extra segments to the route.
            var response = await client.GetAsync(client.BaseAddress + "api/Security/" + Uri.EscapeDataString(data.Username) + "/" + Uri.EscapeDataString(data.Password));   
               if (response.IsSuccessStatusCode)
            {

                return JsonConvert.DeserializeObject<UserDTO>(response.Content.ReadAsStringAsync().Result);
            }
            // A non-success status does not throw; callers get a new UserDTO whose Payload is
            // "Error: " followed by the reason phrase, so they must check Payload.
            var Wrong = new UserDTO();
            Wrong.Payload = "Error: " + response.ReasonPhrase;
            return Wrong;
        }

        public async Task<string> RegisterAsync(UserDTO data,string email, string phone)
        {
            var response = await client.GetAsync(client.BaseAddress + "api/Security/"+Uri.EscapeDataString(data.Username)+"/"+Uri.EscapeDataString(email)+"/"+Uri.EscapeDataString(phone)+"/"+Uri.EscapeDataString(data.Password));

            return JsonConvert.DeserializeObject<string>(response.Content.ReadAsStringAsync().Result);
        }

        public async Task<string> VerifyAsync(UserDTO data)
        {
            var response = await client.GetAsync(client.BaseAddress + "api/Security/" + data.ID );

            return JsonConvert.DeserializeObject<string>(response.Content.ReadAsStringAsync().Result);
        }

		
		// Gets accounts for a specific type
        public async Task<List<AccountDTO>> GetAccounts(string type)
        {
            var response = await client.GetAsync(client.BaseAddress + "api/Account/"+Uri.EscapeDataString(type)+"/test");
            if (response.IsSuccessStatusCode) {
                return JsonConvert.DeserializeObject<List<AccountDTO>>(response.Content.ReadAsStringAsync().Result);
            }
            // Unlike LoginAsync, a failed status throws here, with the reason phrase in the
            // exception message.
            throw new HttpRequestException("Error: " + response.ReasonPhrase);
        }
		
		/// <summary>
        /// Gets the usage options.
        /// </summary>
        /// <returns>The usage options.</returns>
		public async Task <List<UsageOptionDTO>> GetUsageOptions() 
		{
			var response = await client.GetAsync(client.BaseAddress + "api/UsageOptions");
			if (response.IsSuccessStatusCode)
			{
				return JsonConvert.DeserializeObject<List<UsageOptionDTO>>(response.Content.ReadAsStringAsync().Result);
			}
			
			throw new HttpRequestException("Error: " + response.ReasonPhrase);
		}
		
    }

}
