// Stand-in for the school portal that the app signs in to: login form, session cookie, pages, files, the push
// token endpoint and logout, under /schoolportal/ on 127.0.0.1. Prints each request and each login.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Portal
{
    /// <summary>
    /// Serves on the loopback address at the port given after --port, or 5080. Users come from
    /// users.txt as name:password, split at the first colon. A right login gets a random id in the
    /// ASP.NET_SessionId cookie, mapped to the user in memory. Welcome and the token endpoint need
    /// that session. Files are looked up by base name only. Logout forgets the session and
    /// redirects off the portal.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args) => Create(args.SkipWhile(a => a != "--port").Skip(1).FirstOrDefault() ?? "5080").Run();

        // Port "0" takes a free one: app.Urls tells which once started.
        public static WebApplication Create(string port)
        {
            var builder = WebApplication.CreateBuilder();
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            var app = builder.Build();
            var users = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "users.txt")).Where(l => l.Contains(':'))
                .Select(l => l.Split(':', 2)).ToDictionary(p => p[0], p => p[1]);
            var sessions = new ConcurrentDictionary<string, string>();
            string User(HttpContext context) =>
                context.Request.Cookies.TryGetValue("ASP.NET_SessionId", out var id) && sessions.TryGetValue(id, out var user) ? user : null;
            IResult Html(string title, string body) =>
                Results.Content($"<html><head><title>{title}</title></head><body>{body}</body></html>", "text/html; charset=utf-8");
            var form = Html("Académica", "<form method=\"post\" action=\"index.cshtml\"><input name=\"txtUserName\"/><input name=\"txtPassword\" type=\"password\"/><button>Entrar</button></form>");

            app.Use(async (context, next) =>
            {
                Console.WriteLine($"{context.Request.Method} {context.Request.Path}");
                await next();
            });
            var portal = app.MapGroup("/schoolportal");
            portal.MapGet("/index.cshtml", () => form);
            portal.MapPost("/index.cshtml", (HttpContext context) =>
            {
                string user = context.Request.Form["txtUserName"], password = context.Request.Form["txtPassword"];
                if (user == null || !users.TryGetValue(user, out var right) || right != password)
                {
                    Console.WriteLine("login refused for " + user);
                    return form;
                }
                var id = Guid.NewGuid().ToString("N");
                sessions[id] = user;
                context.Response.Cookies.Append("ASP.NET_SessionId", id, new CookieOptions { Path = "/" });
                Console.WriteLine("login " + user);
                return Results.Redirect("Welcome.cshtml");
            });
            portal.MapGet("/Welcome.cshtml", (HttpContext context) => User(context) is string user
                ? Html("Inicio", $"<h1>Bienvenido, {user}</h1><a href=\"Cursos.cshtml\">Cursos</a> <a href=\"files/horario.pdf\">Horario</a> "
                    + "<a href=\"https://zoom.us/j/123\">Clase en línea</a> <a href=\"https://www.example.org/\">Biblioteca</a> <a href=\"Logout.cshtml\">Salir</a>")
                : Results.Redirect("index.cshtml"));
            portal.MapGet("/Cursos.cshtml", () => Html("Cursos", "<h1>Cursos</h1><a href=\"Welcome.cshtml\">Inicio</a>"));
            portal.MapGet("/files/{name}", (string name) =>
            {
                var path = Path.Combine(AppContext.BaseDirectory, "files", Path.GetFileName(name));
                return File.Exists(path) ? Results.File(File.ReadAllBytes(path), "application/octet-stream", name) : Results.NotFound();
            });
            portal.MapPost("/Views/Shared/Utility.aspx/guardaTokenUsuario", async (HttpContext context) =>
            {
                if (!(User(context) is string user))
                    return Results.Unauthorized();
                var token = (await JsonDocument.ParseAsync(context.Request.Body)).RootElement.GetProperty("token").ToString();
                Console.WriteLine($"token {token} saved for {user}");
                return Results.Json(new { d = "ok" });
            });
            portal.MapGet("/Logout.cshtml", (HttpContext context) =>
            {
                if (context.Request.Cookies.TryGetValue("ASP.NET_SessionId", out var id))
                    sessions.TryRemove(id, out _);
                return Results.Redirect("https://www.schoolportal.example/");
            });
            return app;
        }
    }
}
