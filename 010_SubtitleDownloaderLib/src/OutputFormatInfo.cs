/*
 * Converted entries for one subtitle file plus the format type. Atoms starts null and Type starts
 * UNKNOWN; SRT.convertToOutputFormat sets both along with the file path.
 */
using System;
using System.Collections.Generic;

namespace SubtitleDownloaderLib
{
    public class OutputFormatInfo:InfoBase
    {
        List<OutputFormatAtomBase> m_atoms;
        OutputFormatType m_type = OutputFormatType.UNKNOWN;

        public List<OutputFormatAtomBase> Atoms
        {
            get { return m_atoms; }
            set { m_atoms = value; }
        }
        
        public OutputFormatType Type
        {
            get { return m_type; }
            set { m_type = value; }
        }
    }
}
