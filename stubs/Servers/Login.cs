// Stand-in for the login and licence APIs the app calls at fixed hosts (not reachable here).
// The login endpoint checks user name and password against a users file; the licence endpoint always
// refuses: it answers that the user holds no licence for this app.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Servers
{
    public static class Login
    {
        /// <summary>
        /// usersFile: a JSON array of {"user", "password", "adrNr", "guid": [..], "name", "prename", "domains": [..]}.
        /// </summary>
        public static void Map(WebApplication app, string usersFile)
        {
            app.MapPost("/authentication/login", async (HttpRequest request) =>
            {
                var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                var userName = (string)body?["username"];
                var password = (string)body?["password"];
                var users = JsonNode.Parse(File.ReadAllText(usersFile)).AsArray();
                var user = users.FirstOrDefault(u =>
                    string.Equals((string)u["user"], userName, StringComparison.OrdinalIgnoreCase)
                    && (string)u["password"] == password);
                if (user == null)
                {
                    return Results.Json(new JsonObject
                    {
                        ["isSuccess"] = false,
                        ["result"] = "Benutzername oder Passwort ist falsch.",
                        ["data"] = null,
                    });
                }

                return Results.Json(new JsonObject
                {
                    ["isSuccess"] = true,
                    ["result"] = null,
                    ["data"] = new JsonObject
                    {
                        ["adrNr"] = (int)user["adrNr"],
                        ["guid"] = user["guid"].DeepClone(),
                        ["username"] = (string)user["user"],
                        ["name"] = (string)user["name"],
                        ["prename"] = (string)user["prename"],
                        ["domains"] = new JsonArray(user["domains"].AsArray()
                            .Select(d => (JsonNode)new JsonObject { ["name"] = (string)d }).ToArray()),
                    },
                });
            });

            // No user holds a licence for this app here: the answer lists no app ids.
            app.MapGet("/workspace/{adrNr}/{guid}/Licenseinfos", () => Results.Json(new JsonObject
            {
                ["data"] = new JsonObject { ["ignoreAppLicenses"] = false, ["appIDs"] = new JsonArray() },
            }));
        }
    }
}
