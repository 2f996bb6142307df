// Stand-in for the directory web service: the GET routes that MBDWebClient calls. Users live in
// memory and are made only by registration; accounts and usage options come from Data.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Newtonsoft.Json;
using sollelor.mobile.mbd;

namespace MbdService
{
    public static class Users
    {
        class User { public UserDTO Dto; public DateTime? CreditEnd; }
        static readonly List<User> all = new List<User>();

        public static string Register(string username, string email, string phone, string password)
        {
            var empty = new[] { ("user name", username), ("e-mail", email), ("phone", phone), ("password", password) }.FirstOrDefault(f => f.Item2 == "").Item1;
            if (empty != null) return "Please enter your " + empty + ".";
            lock (all)
            {
                if (all.Any(u => u.Dto.Username == username)) return "The user name " + username + " is already taken.";
                all.Add(new User { Dto = new UserDTO { ID = all.Count + 1, Username = username, Password = password } });
            }
            return "success";
        }

        public static UserDTO Login(string username, string password)
        {
            lock (all)
            {
                var u = all.FirstOrDefault(x => x.Dto.Username == username && x.Dto.Password == password && password != "");
                return u == null ? null : new UserDTO { ID = u.Dto.ID, Username = username, Payload = u.CreditEnd < DateTime.UtcNow ? "Your credit has expired" : "Login successful" };
            }
        }

        public static string Verify(string id)
        {
            lock (all) return all.Any(u => u.Dto.ID.ToString() == id && u.CreditEnd > DateTime.UtcNow) ? "success" : "You have no credit. Please buy a usage option.";
        }

        /// <summary>For tests only: no route buys credit.</summary>
        public static void SetCreditEnd(string username, DateTime end)
        {
            lock (all) all.Single(u => u.Dto.Username == username).CreditEnd = end;
        }
    }

    public class Program
    {
        public static void Main(string[] args) => Create(args).Run();

        public static WebApplication Create(string[] args)
        {
            var data = JsonConvert.DeserializeAnonymousType(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data.json")),
                new { Accounts = new List<AccountDTO>(), UsageOptions = new List<UsageOptionDTO>() });
            var app = WebApplication.Create(args);
            // Routes are matched by hand: an empty field leaves an empty path segment, which must still be answered.
            app.Run(context =>
            {
                // The raw path, so that an escaped '/' inside a field stays inside it.
                var path = context.Features.Get<IHttpRequestFeature>().RawTarget;
                var p = path.StartsWith("/api/") ? path.Substring(5).Split('/').Select(Uri.UnescapeDataString).ToArray() : new[] { "" };
                (int Status, object Answer) r = (p[0], p.Length) switch
                {
                    ("Security", 5) => (200, Users.Register(p[1], p[2], p[3], p[4])),
                    ("Security", 3) => Users.Login(p[1], p[2]) is UserDTO user ? (200, (object)user) : (401, new { Message = "Authorization has been denied for this request." }),
                    ("Security", 2) => (200, Users.Verify(p[1])),
                    ("Account", 3) when p[2] == "test" => (200, p[1] == "" ? new List<AccountDTO>() : data.Accounts
                        .Where(a => new[] { a.DisplayName, a.Address, a.City }.Any(f => f != null && f.Contains(p[1], StringComparison.OrdinalIgnoreCase)))
                        .OrderBy(a => a.SortOrder).ToList()),
                    ("UsageOptions", 1) => (200, data.UsageOptions.Where(o => !o.Deleted)),
                    _ => (404, "Not found")
                };
                context.Response.StatusCode = r.Status;
                context.Response.ContentType = "application/json";
                return context.Response.WriteAsync(JsonConvert.SerializeObject(r.Answer));
            });
            return app;
        }
    }
}
