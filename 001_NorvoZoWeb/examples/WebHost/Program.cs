using System;
using System.IO;
using System.Net;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using NorvoZo.Web;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddRazorPages();
var app = builder.Build();

// The service (002_NorvoZo) listens on this machine, port 4281.
WebSocketHandler.ServiceAddress = IPAddress.Loopback;
WebSocketHandler.ServicePort = 4281;

app.UseWebSockets();
// One handler per browser connection, at the editor's API route ("api/") + TXWebSocket.
app.Map("/api/TXWebSocket", (HttpContext context) => new WebSocketHandler().InvokeAsync(context));
// The page's Save button: the session's handler saves its document as plain text to documents/saved.txt,
// and the saved text is the answer.
app.MapGet("/api/SaveText/{connectionID}", (string connectionID) =>
{
    WebSocketHandler handler = WebSocketHandler.GetInstance(connectionID);
    if (handler == null)
        return Results.NotFound();
    string path = Path.Combine(AppContext.BaseDirectory, "documents", "saved.txt");
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    handler.SaveText(path, StreamType.PlainText);
    return Results.Text(File.ReadAllText(path));
});
app.MapRazorPages();
app.Run();
