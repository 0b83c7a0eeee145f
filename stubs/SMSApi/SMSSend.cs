// Replacement for the SMSApi client library (not served): one SMS, posted as a form to the
// gateway's sms.do; the reply's JSON list gives each message's id, status and error.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;

namespace SMSApi.Api.Action
{
    public class SMSSend
    {
        private static readonly HttpClient http = new HttpClient();
        private readonly Client client;
        private readonly Dictionary<string, string> fields = new Dictionary<string, string>();

        internal SMSSend(Client client)
        {
            this.client = client;
        }

        public SMSSend SetText(string text)
        {
            return Set("message", text);
        }

        public SMSSend SetTo(string to)
        {
            return Set("to", to);
        }

        public SMSSend SetIDx(string idx)
        {
            return Set("idx", idx);
        }

        public SMSSend SetSender(string sender)
        {
            return Set("from", sender);
        }

        /// <summary>
        /// Throws when the gateway answers with an error instead of a list.
        /// </summary>
        public Response.Status Execute()
        {
            var form = new Dictionary<string, string>(fields)
            {
                ["username"] = client.Username,
                ["password"] = client.PasswordHash,
                ["encoding"] = "utf-8",
                ["format"] = "json"
            };
            var request = new HttpRequestMessage(HttpMethod.Post, Client.GatewayUrl.TrimEnd('/') + "/sms.do")
            {
                Content = new FormUrlEncodedContent(form)
            };
            using (var response = http.Send(request))
            using (var reader = new StreamReader(response.Content.ReadAsStream()))
            using (var json = JsonDocument.Parse(reader.ReadToEnd()))
            {
                var root = json.RootElement;
                if (root.TryGetProperty("error", out var error))
                    throw new InvalidOperationException("SMSApi error " + error + ": " + Text(root, "message"));
                var status = new Response.Status();
                if (root.TryGetProperty("list", out var list))
                {
                    foreach (var item in list.EnumerateArray())
                        status.List.Add(new Response.MessageStatus { ID = Text(item, "id"), Status = Text(item, "status"), Error = Text(item, "error") });
                }
                return status;
            }
        }

        private SMSSend Set(string name, string value)
        {
            if (value != null)
                fields[name] = value;
            return this;
        }

        private static string Text(JsonElement element, string name)
        {
            return element.TryGetProperty(name, out var value) && value.ValueKind != JsonValueKind.Null ? value.ToString() : null;
        }
    }
}
