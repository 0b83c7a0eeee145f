// Plain stand-in for the controller device: answers Modbus RTU for one device id on a serial
// device (one end of a pseudo-terminal pair; the agent's ComPort is the other end) until Ctrl+C
// or SIGTERM (exit code 0), or until the line is gone (exit code 1). The registers and their
// starting values: ControllerStandIn.cs.
// Usage: Controller <serialDevice> [deviceId, default 1]
using System.Globalization;
using System.Runtime.InteropServices;
using Stubs.Controller;

if (args.Length < 1)
{
    Console.Error.WriteLine("usage: Controller <serialDevice> [deviceId]");
    return 2;
}

var deviceId = args.Length > 1 ? byte.Parse(args[1], CultureInfo.InvariantCulture) : (byte)1;
using var stopped = new ManualResetEventSlim();
using var sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, Stop);
using var sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, Stop);
using (var controller = new ControllerStandIn(args[0], deviceId))
{
    controller.Start();
    Console.WriteLine($"Controller stand-in: device {deviceId} on {args[0]}");
    while (!stopped.Wait(200))
    {
        if (!controller.Serving)
        {
            return 1;
        }
    }
}

Console.WriteLine("Controller stand-in stopped");
return 0;

void Stop(PosixSignalContext context)
{
    context.Cancel = true;
    stopped.Set();
}
