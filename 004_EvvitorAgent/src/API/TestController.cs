/*
 * Ping endpoint that replies with "Pong", the server's local time and the posted string.
 */
using System;
using Microsoft.AspNetCore.Mvc;

namespace Evvitor.Agent.API
{
    [Route("api/test")]
    public class TestController : ControllerBase
    {
        [Route("ping")]
        [HttpPost]
        public string Ping([FromBody] string pom)
        {
            return $"Pong {DateTime.Now} {pom}";
        }
    }
}
