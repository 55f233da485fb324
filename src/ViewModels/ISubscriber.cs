/*
 * Lets a subscriber attach to parsing and task view models.
 */
namespace VideoDownloader.ViewModels
{
    public interface ISubscriber
    {
        void SubscribeToParsingViewModel(ParsingViewModel parsingViewModel);

        void SubscribeToTaskViewModels(ITaskViewModel viewModel);
    }
}
