using ConverterCommon.Enums;
using ConverterCommon.Models;
using VideoConverter.Commands;

namespace VideoConverter.ViewModels.ProgressTestLineViewModels
{
    public partial class ProgressTextLineViewModel
    {
        private TechnologyState _useCUDA;
        private TechnologyState _useDXVA;
        private IOptions _option;
        private DelegateCommand _openCommand;
    }
}
