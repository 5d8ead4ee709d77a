using ConverterCommon.Models;

namespace VideoConverter.Models
{
    public partial class FeedbackDisplayCondition
    {
        private readonly IOptions _options;
    }
}
