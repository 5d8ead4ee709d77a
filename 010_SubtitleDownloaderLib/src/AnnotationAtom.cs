/*
 * Extends the base caption atom, which carries times and text, with four float lists for X, Y,
 * Width and Height and a single text size. The constructor creates all four lists, so they are
 * empty rather than null until a setter replaces them; TextSize starts at 0.
 */
using System.Collections.Generic;

namespace SubtitleDownloaderLib
{
    class AnnotationAtom : InputFormatAtomBase
    {
        List<float> m_x;
        List<float> m_y;
        List<float> m_width;
        List<float> m_height;
        float m_textSize;

        public AnnotationAtom()
        {
            m_x = new List<float>();
            m_y = new List<float>();
            m_width = new List<float>();
            m_height = new List<float>();
        }

        public List<float> X
        {
            get { return m_x; }
            set { m_x = value; }
        }

        public List<float> Y
        {
            get { return m_y; }
            set { m_y = value; }
        }

        public List<float> Width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        public List<float> Height
        {
            get { return m_height; }
            set { m_height = value; }
        }

        public float TextSize
        {
            get { return m_textSize; }
            set { m_textSize = value; }
        }
    }
}
