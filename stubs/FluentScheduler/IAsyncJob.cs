// Stand-in for FluentScheduler: a job that the scheduler runs.
namespace FluentScheduler;

public interface IAsyncJob
{
    Task ExecuteAsync();
}
