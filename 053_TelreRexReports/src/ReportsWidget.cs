using System.Runtime.Serialization;
using TelreRex.Client.SDK;

namespace TelreRex.Reports
{
    /// <summary>
    /// Виджет отчётов: хранит выбранный отчёт
    /// </summary>
    [DataContract(Namespace = "", Name = "ReportsWidget")]
    public class ReportsWidget : Widget
    {
        private WidgetDescriptor _descriptor = new ReportsWidgetDescriptor();

        [DataMember(Name = "SelectedReport")]
        private string _selectedReport;

        [OnDeserialized]
        private void OnDeserialized(StreamingContext context) => _descriptor = new ReportsWidgetDescriptor();

        public override WidgetDescriptor Descriptor => _descriptor;

        /// <summary>
        /// The name of the report last opened.
        /// </summary>
        public string SelectedReport
        {
            get => _selectedReport;
            set => SetProperty(ref _selectedReport, value);
        }
    }
}
