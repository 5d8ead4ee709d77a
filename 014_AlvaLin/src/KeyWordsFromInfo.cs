/*
 * Visitor that extracts keywords. Only a single-video section supplies them, and visiting any
 * other section clears the result. Call HasKeywords before Keywords, which throws
 * NotSupportedException when there are none, including when a single video's Keywords list is
 * itself null.
 */
using System;
using System.Collections.Generic;

namespace AlvaLin
{
    public class KeyWordsFromInfo : IInfoVisitor
    {
        List<string> _keywords;

        #region IInfoVisitor Members

        public void Visit(SingleVideoInfo info)
        {
            _keywords = info.Keywords;
        }

        public void Visit(ListVideoInfo info)
        {
            _keywords = null;
        }

        public void Visit(ListListVideoInfo info)
        {
            _keywords = null;
        }

        public void Visit(UserChannelInfo info)
        {
            _keywords = null;
        }

        public void Visit(FullEpisodeInfo info)
        {
            _keywords = null;
        }

        #endregion

        public bool HasKeywords()
        {
            return _keywords != null;
        }


        public List<string> Keywords()
        {
            if (HasKeywords() == true)
            {
                return _keywords;
            }
            throw new NotSupportedException("Current info doesn't support keywords");
        }
    }
}
