// Stand-in for Microsoft.Xaml.Behaviors (not served here): only the EventTrigger the main window
// creates. Compiled into the program.
namespace Microsoft.Xaml.Behaviors
{
    public class EventTrigger
    {
        public string SourceName { get; set; }
    }
}
