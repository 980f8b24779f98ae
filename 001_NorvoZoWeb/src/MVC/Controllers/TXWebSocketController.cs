/*
 * Web API controller with two GET actions: WebSocket requests are passed to WebSocketHandler with
 * the current HttpContext and answered 101, while GetResource returns a named string resource with
 * its MIME type, or 400 for an empty name and 404 when the lookup yields null.
 */
using System.Net.Http;
using System.Net;
using System.Web.Http;
using System.Net.Http.Headers;
using System.Web;

namespace NorvoZo.Web.MVC.Controllers
{
	public class TXWebSocketController : ApiController
	{
		public HttpResponseMessage Get()
		{
			// check if it is a web socket request
			if(HttpContext.Current.IsWebSocketRequest)
			{
				var handler = new WebSocketHandler();
				handler.ProcessRequest(System.Web.HttpContext.Current);
				return new HttpResponseMessage(HttpStatusCode.SwitchingProtocols);
			}

			// other GET operations must be implemented in separate controllers!
			return new HttpResponseMessage(HttpStatusCode.OK);
		}

		public HttpResponseMessage GetResource(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return new HttpResponseMessage(HttpStatusCode.BadRequest) 
                    { Content = new StringContent("Resource name not specified.") };
			}
				
			string mimeType;
			// The name gets a "Resources." prefix before lookup, and mimeType, filled here, sets
			// Content-Type below.
			var local = ObteZo.GetStringResourceByName("Resources." + name, out mimeType);

			if (local == null) {
			  return new HttpResponseMessage(HttpStatusCode.NotFound) 
                    { Content = new StringContent("Resource '" + name + "' not found.") };
			}

			var response = new HttpResponseMessage(HttpStatusCode.OK);
			response.Content = new StringContent(local);
			// Replaces StringContent's default text/plain content type.
			response.Content.Headers.ContentType = new MediaTypeHeaderValue(mimeType);

			return response;
        }
	}
}
