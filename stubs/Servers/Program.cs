// Stand-in servers for the outside services the app calls (not reachable here). One ASP.NET Core
// program; each service is switched on by its option:
//   --urls http://127.0.0.1:PORT   where to listen
//   --tables-db FILE               the mobile app tables (/tables/{name}), stored in that SQLite file
//   --seed FILE                    with --tables-db: rows to load at start ({"table": [ {...}, ... ]})
//   --users FILE                   the login API checking against that users file, and the licence API
//   --speech true                  the speech service (token, then recognition by pocketsphinx)
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Servers;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
var app = builder.Build();

var tablesDb = app.Configuration["tables-db"];
if (tablesDb != null)
{
    Tables.Map(app, tablesDb);
    var seed = app.Configuration["seed"];
    if (seed != null) Tables.Seed(tablesDb, seed);
}

var users = app.Configuration["users"];
if (users != null) Login.Map(app, users);
if (app.Configuration["speech"] == "true") Speech.Map(app);

app.Run();
