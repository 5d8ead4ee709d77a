/*
 * Carries the result of a reactivation request: a success flag, a count of days and a message.
 */
using Newtonsoft.Json;

namespace Monetization.Model
{
    public class ReactivateResponse
    {
        public bool IsSuccess { get; set; }
        public int DaysBeforeNextActivation { get; set; }
        public string Message { get; set; }
    }
}
