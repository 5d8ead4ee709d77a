using ConverterCommon.Models.Manager;

namespace VideoConverter.Models
{
    public partial class ConvertManagerEventsHandler
    {
        private ProcessManagerBase _manager;
    }
}
