/*
 * Accepts strings whose ASCII encoding is strictly shorter than the limit, so a limit of 150
 * rejects a 150-byte string.
 */
using System.Text;

namespace MigrationTool.Analytics.Validators
{
    public class StringBytesLessThanValidator : ParameterValidator<string>
    {
        public StringBytesLessThanValidator(int lessThan) : base(s => Encoding.ASCII.GetBytes(s).Length < lessThan)
        {
        }
    }
}
