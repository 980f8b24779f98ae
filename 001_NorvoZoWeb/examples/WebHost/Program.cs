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
app.MapRazorPages();
app.Run();
