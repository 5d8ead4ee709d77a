/*
 * Maps a star rating to one of three hint strings supplied at construction. Ratings 1 to 3 share a
 * hint. Rating 0 means no rating yet and gives an empty string. Any value outside 0 to 5 throws,
 * so callers must keep the rating within that range.
 */
using System;

namespace Feedback.Models
{
    public class CommentHintProvider
    {
        public CommentHintProvider(string hintFor123Rates, string hintFor4Rate, string hintFor5Rate)
        {
            _hintFor123Rates = hintFor123Rates;
            _hintFor4Rate = hintFor4Rate;
            _hintFor5Rate = hintFor5Rate;
        }

        public string GetHintForRate(int rate)
        {
            switch (rate)
            {
                case 0:
                    return string.Empty;
                case 1:
                case 2:
                case 3:
                    return _hintFor123Rates;
                case 4:
                    return _hintFor4Rate;
                case 5:
                    return _hintFor5Rate;
                default:
                    throw new ArgumentOutOfRangeException(nameof(rate));
            }
        }

        private readonly string _hintFor123Rates;
        private readonly string _hintFor4Rate;
        private readonly string _hintFor5Rate;
    }
}
