/*
 * Runs the agent as the host's background work. It starts the shared agent, then idles in 100 ms
 * steps and logs each pass until the host cancels, and stops the agent on the way out.
 */
namespace Evvitor.Agent.Service
{
    public sealed class WindowsBackgroundService : BackgroundService
    {
        private readonly ILogger<WindowsBackgroundService> _logger;
        private readonly EvvitorAgent _evvitorAgent;

        public WindowsBackgroundService(
            EvvitorAgent evvitorAgent,
            ILogger<WindowsBackgroundService> logger) =>
            (_logger, _evvitorAgent) = (logger, evvitorAgent);

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            try
            {
                _evvitorAgent.Start();

                while (!stoppingToken.IsCancellationRequested)
                {
                    if (_logger.IsEnabled(LogLevel.Information))
                    {
                        _logger.LogInformation("Worker running at: {time}", DateTimeOffset.Now);
                    }

                    // On cancellation the delay throws OperationCanceledException, so shutdown
                    // mostly leaves through the catch below rather than after the loop.
                    await Task.Delay(100, stoppingToken);
                }

                if (_logger.IsEnabled(LogLevel.Information))
                {
                    _logger.LogInformation("Worker ended at: {time}", DateTimeOffset.Now);
                }

                _evvitorAgent.Stop();
            }
            catch (OperationCanceledException)
            {
                _logger.LogInformation("Worker OperationCanceledException at: {time}", DateTimeOffset.Now);
                _evvitorAgent.Stop();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "{Message}", ex.Message);
                // Any other failure ends the whole process with exit code 2 without stopping the
                // agent.
                Environment.Exit(2);
            }
        }
    }
}
