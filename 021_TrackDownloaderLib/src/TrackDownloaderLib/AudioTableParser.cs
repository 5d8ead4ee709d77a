/*
 * Reads the sample tables of one audio track from the start of an MP4 file, local or over HTTP,
 * and turns them into per-chunk lists. ParseAudioTable checks that the file is at least 512 KiB,
 * loads its first 512 KiB and hands the bytes to Parse. Parse is a byte-by-byte scan that finds
 * the 'tkhd' box with the wanted track ID, then a 'hdlr' box whose handler is 'soun', then the
 * 'stsc', 'stsz' and 'stco' boxes after it. After a successful parse,
 * GetSampleCountInOneChunkArray must run before CalcChunkSizeArray, because the latter sums sample
 * sizes using the per-chunk counts the former builds. Failures are reported as State.ErrorCode
 * values or null lists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using ValriNo;


namespace TrackDownloaderLib
{
    /// <summary>
    /// One instance serves one uri and track ID. The three table lists and the processed flags are
    /// filled by Parse and never cleared, so a fresh parse needs a new instance.
    /// </summary>
    public class AudioTableParser
    {
        /// <summary>
        /// Source kind, fixed in the constructor; it decides whether lengths and bytes come from
        /// the HTTP helpers or the file system.
        /// </summary>
        public enum UriType
        {
            NOT_DEF = 0,
            HTTP_FILE = 1,
            LOCAL_FILE = 2
        }

        /// <summary>
        /// 524288 bytes. It is both the minimum file length ParseAudioTable accepts and the exact
        /// number of leading bytes it reads and scans, so tables beyond this point are never found.
        /// </summary>
        private const int META_BUFFER_LENGTH = 1024 * 512;

        /// <summary>
        /// Compared with the track ID field of each 'tkhd' box; only the matching track's tables
        /// are read.
        /// </summary>
        private uint trackID;

        private string uri;
        private UriType type;

        /// <summary>
        /// Chunk count in the source
        /// </summary>
        private int chunkCount;

        /// <summary>
        /// Sample count in the source
        /// </summary>
        private int sampleCount;

        /// <summary>
        /// Offsets of all chanks in the target media file in byte
        /// </summary>
        private List<int> chunkOffset;

        /// <summary>
        /// Adjacent chunk map info table for stsc
        /// keys value. Contains pairs :
        /// int key   - first chunk map index + 1
        /// int value - count of samples for the first chunk
        /// </summary>
        private Hashtable sampleCountInOneChunk;

        /// <summary>
        /// Sample count for each chunk
        /// </summary>
        private List<int> sampleCountInOneChunkList;

        /// <summary>
        /// Sample sized array from stsz atomn.
        /// Sizes of all samples in the target media file in byte
        /// </summary>
        private List<int> sampleSize;

        /// <summary>
        /// Holds the result of the GetFileLength call made by ParseAudioTable.
        /// </summary>
        private State.ErrorCode generalError;

        /// <summary>
        /// Written by GetFileLength both directly and through its ref argument, because
        /// ParseAudioTable passes this field itself as that argument.
        /// </summary>
        private long fileSize;

        /// <summary>
        /// Each flag is set once its box has been read; Parse returns success as soon as all three
        /// are true. They are never reset.
        /// </summary>
        private bool isStscProcessed;
        private bool isStszProcessed;
        private bool isStcoProcessed;

        /// <summary>
        /// The uri is classified by substring. Any uri containing "http" or "www" anywhere is
        /// treated as HTTP, so a local path with a folder named www also takes the HTTP branch. A
        /// null or empty uri gives NOT_DEF, which later makes ParseAudioTable and GetFileLength
        /// return VAL_NOT_DEF.
        /// </summary>
        public AudioTableParser(String uri, uint trackID)
        {
            this.uri = uri;
            this.trackID = trackID;
            if ((uri == null) || (uri.Length <= 0))
            {
                type = UriType.NOT_DEF;
            }
            else
            {
                if ((uri.Contains("http")) || (uri.Contains("www")))
                {
                    type = UriType.HTTP_FILE;
                }
                else
                {
                    type = UriType.LOCAL_FILE;
                }
            }


            // The lists start empty rather than null, so the plain getters never hand back null.
            this.chunkOffset = new List<int>();
            this.sampleCountInOneChunk = new Hashtable();
            this.sampleCountInOneChunkList = new List<int>();
            this.sampleSize = new List<int>();
        }

        /// <summary>
        /// Returns the live list filled by Parse, not a copy, so changes made by a caller change
        /// the parser's data.
        /// </summary>
        public List<int> GetChunkOffsetArray()
        {
            return chunkOffset;
        }

        /// <summary>
        /// Sizes in 'stsz' order, one per sample read. The same list object is what
        /// CalcChunkSizeArray indexes.
        /// </summary>
        public List<int> GetSampleSizeArray()
        {
            return sampleSize;
        }

        /// <summary>
        /// Expands the 'stsc' runs into one samples-per-chunk value per chunk. Returns null if
        /// either table is empty or if anything throws.
        /// </summary>
        public List<int> GetSampleCountInOneChunkArray()
        {
            if ((chunkOffset == null) || (chunkOffset.Count <= 0) ||
                (sampleCountInOneChunk == null) || (sampleCountInOneChunk.Count <= 0))
            {
                return null;
            }

            try
            {

                // Uses the count of 'stco' offsets read, not the field; the last run is padded up
                // to this count.
                int chunkCount = chunkOffset.Count;
                int[] keys = new int[sampleCountInOneChunk.Count];
                List<int> tempKeys = new List<int>();

                // Hashtable keys come out in no set order, so they are copied and then sorted
                // ascending by repeatedly taking the smallest. keys[] ends up holding the
                // first-chunk numbers in order.
                foreach (int firstChunk in sampleCountInOneChunk.Keys)
                {
                    tempKeys.Add(firstChunk);
                }

                int j = 0;

                while (tempKeys.Count > 1)
                {
                    int min = tempKeys[0];
                    for (int i = 0; i < tempKeys.Count; i++)
                    {
                        if (tempKeys[i] < min)
                        {
                            min = tempKeys[i];
                        }
                    }
                    keys[j] = min;
                    // Hashtable keys are unique, so each pass removes exactly one value and the
                    // single survivor is placed last below.
                    tempKeys.Remove(min);
                    j++;
                }
                keys[j] = tempKeys[0];

                // n is the 0-based chunk index and the keys are 1-based first-chunk numbers, so
                // run m covers chunks up to keys[m+1]-2. For example, runs {1:10, 5:8} with 7
                // chunks give keys [1,5]. The inner loop adds 10 for n = 0..3, and the tail loop
                // adds 8 for n = 4..6, giving [10,10,10,10,8,8,8].
                int n = 0;
                int m = 0;
                while (m < keys.Length - 1)
                {
                    // n is never reset, so each run continues where the previous one stopped.
                    // Chunks before the smallest first-chunk number take the first run's count,
                    // since n starts at 0.
                    while (n < keys[m + 1] - 1)
                    {
                        // Convert.ToInt32 unboxes the Hashtable value, which Parse stored as an
                        // int.
                        sampleCountInOneChunkList.Add(Convert.ToInt32(sampleCountInOneChunk[keys[m]]));
                        n++;
                    }
                    m++;
                }

                // The final run has no successor key, so it fills every remaining chunk up to the
                // 'stco' count. If the runs already went past that count, nothing is added here.
                while (n < chunkCount)
                {
                    sampleCountInOneChunkList.Add(Convert.ToInt32(sampleCountInOneChunk[keys[keys.Length - 1]]));
                    n++;
                }

                // The returned list is the instance field, so a second call appends another
                // expansion to it. CalcChunkSizeArray reads this same field.
                return sampleCountInOneChunkList;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Zero until ParseAudioTable succeeds. It counts the 'stco' offsets actually read, not the
        /// 'stsc' runs.
        /// </summary>
        public int GetChunkCount()
        {
            return chunkCount;
        }

        /// <summary>
        /// Zero until ParseAudioTable succeeds; it counts the 'stsz' sizes actually read.
        /// </summary>
        public int GetSampleCount()
        {
            return sampleCount;
        }

        /// <summary>
        /// Sums consecutive sample sizes for each chunk, using the per-chunk counts built by
        /// GetSampleCountInOneChunkArray; before that has run, the list is empty and null is
        /// returned. For example, counts [2,3] and sizes [100,120,90,80,70] give [220,240]. If the
        /// counts call for more samples than 'stsz' listed, the index goes out of range and the
        /// catch returns null.
        /// </summary>
        public List<int> CalcChunkSizeArray()
        {
            if ((sampleCountInOneChunkList == null) || (sampleCountInOneChunkList.Count <= 0))
            {
                return null;
            }

            try
            {
                List<int> chunkSizeArr = new List<int>();
                // k is the index, in the flat sample list, of the first sample of chunk i.
                int k = 0;

                int nStco = sampleCountInOneChunkList.Count;
                for (int i = 0; i < nStco; i++)
                {
                    int chunkSize = 0;
                    for (int j = 0; j < sampleCountInOneChunkList[i]; j++)
                    {
                        chunkSize += sampleSize[k + j];
                    }
                    chunkSizeArr.Add(chunkSize);
                    k += sampleCountInOneChunkList[i];
                }

                return chunkSizeArr;

            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The length check comes first, so files under 512 KiB are refused before any bytes are
        /// fetched. Then the first 512 KiB are read and parsed, and all three tables must be
        /// non-empty. sampleCount and chunkCount are set only on success.
        /// </summary>
        public State.ErrorCode ParseAudioTable()
        {
            if ((uri == null) || (uri.Length <= 0) || (type == UriType.NOT_DEF))
            {
                return State.ErrorCode.VAL_NOT_DEF;
            }

            try
            {
                generalError = GetFileLength(ref fileSize);
                if (generalError != State.ErrorCode.ALL_RIGTH)
                {
                    return generalError;
                }

                // The reads below always ask for exactly META_BUFFER_LENGTH bytes from offset 0,
                // so shorter files are refused here even if their tables would fit.
                if (fileSize < META_BUFFER_LENGTH)
                {
                    return State.ErrorCode.SMALL_FILE_LENGTH_ERROR;
                }

                byte[] buffer = null;

                if (type.Equals(UriType.HTTP_FILE))
                {
                    // Both Misc helpers return a bool and hand the bytes back through buffer.
                    bool readRes = Misc.GetByteSequenceFromHttp(uri, 0, META_BUFFER_LENGTH, ref buffer);
                    if (!readRes)
                    {
                        return State.ErrorCode.CAN_NOT_GET_BYTES_FROM_SERVER;
                    }
                }
                else if (type.Equals(UriType.LOCAL_FILE))
                {
                    bool readRes = Misc.GetByteSequenceFromFile(uri, 0, META_BUFFER_LENGTH, ref buffer);
                    if (!readRes)
                    {
                        return State.ErrorCode.CAN_NOT_GET_BYTES_FROM_DISK;
                    }
                }
                else
                {
                    return State.ErrorCode.VAL_NOT_DEF;
                }

                // Any result from Parse other than success, including its fatal error, is reported
                // as CAN_NOT_PARSE_META_DATA.
                if (Parse(buffer) != State.ErrorCode.ALL_RIGTH)
                {
                    return State.ErrorCode.CAN_NOT_PARSE_META_DATA;
                }

                // A box whose entry count is zero still sets its processed flag, so Parse can
                // succeed with an empty list; this check catches that case.
                if ((chunkOffset == null) || (chunkOffset.Count <= 0) ||
                    (sampleCountInOneChunk == null) || (sampleCountInOneChunk.Count <= 0) ||
                    (sampleSize == null) || (sampleSize.Count <= 0))
                {
                    return State.ErrorCode.CAN_NOT_PARSE_META_DATA;
                }

                // These are counts of entries actually read. They can be smaller than the counts
                // declared in the boxes when a table runs past the end of the buffer.
                sampleCount = sampleSize.Count;
                chunkCount = chunkOffset.Count;
                
            }
            catch (Exception)
            {
                // Exceptions from the length lookup or the byte helpers end here; Parse catches
                // its own exceptions.
                return State.ErrorCode.PARSING_META_DATA_FATAL_ERROR;
            }


            return State.ErrorCode.ALL_RIGTH;
        }

        /// <summary>
        /// Besides writing the ref argument, this stores the length in the fileSize field. HTTP
        /// lengths come from Misc.GetFileLengthFromHttp; local lengths come from FileInfo.Length.
        /// FileInfo.Length throws for a missing file, and that exception becomes
        /// LENGTH_FINDING_FATAL_ERROR. fileLength is written only on success.
        /// </summary>
        public State.ErrorCode GetFileLength(ref long fileLength)
        {
            if ((uri == null) || (uri.Length <= 0) || (type == UriType.NOT_DEF))
            {
                return State.ErrorCode.VAL_NOT_DEF;
            }

            try
            {
                if (type == UriType.HTTP_FILE)
                {
                    bool lengthRes = Misc.GetFileLengthFromHttp(uri, ref fileSize);
                    if ((lengthRes == false) || (fileSize <= 0))
                    {
                        return State.ErrorCode.CAN_NOT_GET_FILE_LENGTH_FROM_SERVER;
                    }
                }
                else if (type == UriType.LOCAL_FILE)
                {
                    FileInfo fileInfo = new FileInfo(uri);
                    fileSize = fileInfo.Length;
                    if (fileSize <= 0)
                    {
                        return State.ErrorCode.CAN_NOT_GET_FILE_LENGTH_FROM_DISK;
                    }
                }
                else
                {
                    fileSize = 0;
                    return State.ErrorCode.VAL_NOT_DEF;
                }

                fileLength = fileSize;

            }
            catch (Exception)
            {
                return State.ErrorCode.LENGTH_FINDING_FATAL_ERROR;
            }


            return State.ErrorCode.ALL_RIGTH;
        }

        /// <summary>
        /// Finds each box by matching its four-letter type byte by byte as ASCII, with no use of
        /// box sizes or nesting; any occurrence of the letters counts. All integers are 32-bit
        /// big-endian. Each one is copied and reversed into the little-endian order that
        /// BitConverter.ToInt32 reads on little-endian machines. Offsets below count from the first
        /// letter of the type, which sits 4 bytes into the box after its size field.
        /// </summary>
        private State.ErrorCode Parse(byte[] buffer)
        {
            if ((buffer == null) || (buffer.Length <= 0))
            {
                return State.ErrorCode.VAL_NOT_DEF;
            }


            try
            {


                #region stco, stsc and stsz parsing

                // Outer pass: finds every 'tkhd' in the buffer, not only the first one.
                for (int i = 0; i < buffer.Length; i++)
                {
                    //'tkhd' processing
                    char tk = (char)buffer[i];
                    if (tk.Equals('t'))
                    {

                        // A bounds-check break leaves only the loop it sits in; at this level it
                        // ends the scan near the end of the buffer.
                        if (i + 1 >= buffer.Length)
                        {
                            break;
                        }
                        char kc = (char)buffer[i + 1];
                        if (kc.Equals('k'))
                        {
                            if (i + 2 >= buffer.Length)
                            {
                                break;
                            }
                            char h = (char)buffer[i + 2];
                            if (h.Equals('h'))
                            {
                                if (i + 3 >= buffer.Length)
                                {
                                    break;
                                }
                                char d = (char)buffer[i + 3];
                                if (d.Equals('d'))
                                {
                                    //compare track ID - 16th ... 19th bytes starting from 'tkhd' string
                                    byte[] chunkOffsetSize = new byte[4];
                                    // Bytes +16 to +19 hold the track ID in the version 0 layout
                                    // of 'tkhd', after 4 bytes of version and flags and the 32-bit
                                    // creation and modification times. These reads have no bounds
                                    // check, so a match fewer than 20 bytes from the end throws
                                    // and the catch returns PARSING_META_DATA_FATAL_ERROR.
                                    chunkOffsetSize[0] = buffer[i + 16];
                                    chunkOffsetSize[1] = buffer[i + 17];
                                    chunkOffsetSize[2] = buffer[i + 18];
                                    chunkOffsetSize[3] = buffer[i + 19];
                                    Array.Reverse(chunkOffsetSize);
                                    int trackIndex = BitConverter.ToInt32(chunkOffsetSize, 0);
                                    // trackIndex (int) and trackID (uint) are both widened to long
                                    // for the comparison, so a negative value read here never
                                    // equals the wanted ID.
                                    if (trackIndex == trackID)
                                    {
                                        // The 'hdlr' search starts at this 'tkhd' position. A
                                        // 'hdlr' whose handler is not 'soun' is passed over and
                                        // the search goes on.
                                        for (int j = i; j < buffer.Length; j++)
                                        {
                                            //'hdlr' processing
                                            //'hdlr' atomn must be followed 'soun' string during 12 -15 bytes
                                            char _h = (char)buffer[j];
                                            if (_h.Equals('h'))
                                            {

                                                if (j + 1 >= buffer.Length)
                                                {
                                                    break;
                                                }
                                                char _d = (char)buffer[j + 1];
                                                if (_d.Equals('d'))
                                                {

                                                    if (j + 2 >= buffer.Length)
                                                    {
                                                        break;
                                                    }
                                                    char _l = (char)buffer[j + 2];
                                                    if (_l.Equals('l'))
                                                    {

                                                        if (j + 3 >= buffer.Length)
                                                        {
                                                            break;
                                                        }
                                                        char _r = (char)buffer[j + 3];
                                                        if (_r.Equals('r'))
                                                        {

                                                            // The handler type occupies +12 to +15, after 4
                                                            // bytes of version and flags and 4 bytes of
                                                            // pre_defined, so +15 must be inside the buffer.
                                                            if (j + 15 >= buffer.Length)
                                                            {
                                                                break;
                                                            }
                                                            // Only the exact letters 's','o','u','n' select the
                                                            // track; any other handler leaves the search
                                                            // running.
                                                            char s = (char)buffer[j + 12];
                                                            if (s.Equals('s'))
                                                            {
                                                                char o = (char)buffer[j + 13];
                                                                if (o.Equals('o'))
                                                                {
                                                                    char u = (char)buffer[j + 14];
                                                                    if (u.Equals('u'))
                                                                    {
                                                                        char n = (char)buffer[j + 15];
                                                                        if (n.Equals('n'))
                                                                        {
                                                                            //the track is an audio track, its tables are parsed
                                                                            for (int k = j + 16; k < buffer.Length; k++)
                                                                            {
                                                                                //stco, stsc and stsz atomns parsing

                                                                                char st = (char)buffer[k];
                                                                                // The table search starts just after the handler
                                                                                // type and runs to the end of the buffer. The
                                                                                // letters 's','t','s','c' select 'stsc',
                                                                                // 's','t','s','z' select 'stsz', 's','t','c','o'
                                                                                // select 'stco', and anything else is skipped.
                                                                                if (st.Equals('s'))
                                                                                {
                                                                                    if (k + 1 >= buffer.Length)
                                                                                    {
                                                                                        break;
                                                                                    }
                                                                                    char t = (char)buffer[k + 1];
                                                                                    if (t.Equals('t'))
                                                                                    {
                                                                                        if (k + 2 >= buffer.Length)
                                                                                        {
                                                                                            break;
                                                                                        }
                                                                                        char szt = (char)buffer[k + 2];
                                                                                        if (szt.Equals('s'))
                                                                                        {
                                                                                            if (k + 3 >= buffer.Length)
                                                                                            {
                                                                                                break;
                                                                                            }
                                                                                            char c = (char)buffer[k + 3];
                                                                                            if (c.Equals('c'))
                                                                                            {
                                                                                                //'stsc' atomn processing started
                                                                                                if (k + 11 >= buffer.Length)
                                                                                                {
                                                                                                    break;
                                                                                                }
                                                                                                // In 'stsc', +8 holds the entry count and entries
                                                                                                // start at +12; the third value of each entry is
                                                                                                // never read.
                                                                                                byte[] scCount = new byte[4];
                                                                                                scCount[0] = buffer[k + 8];
                                                                                                scCount[1] = buffer[k + 9];
                                                                                                scCount[2] = buffer[k + 10];
                                                                                                scCount[3] = buffer[k + 11];
                                                                                                Array.Reverse(scCount);

                                                                                                int scCnt = BitConverter.ToInt32(scCount, 0);

                                                                                                for (int a = 0; a < scCnt; a++)
                                                                                                {
                                                                                                    //each entry: first_chunk, samples_per_chunk, sample_description_index
                                                                                                    if (k + 12 * (a + 2) >= buffer.Length)
                                                                                                    {
                                                                                                        // An entry is read only if the byte just past its
                                                                                                        // end is still in the buffer. Otherwise the loop
                                                                                                        // stops, and the entries read so far are kept.
                                                                                                        break;
                                                                                                    }

                                                                                                    byte[] first = new byte[4];
                                                                                                    // For entry a, first_chunk is at +12(a+1) and
                                                                                                    // samples_per_chunk 4 bytes later at +16+12a. For
                                                                                                    // example, a=1 reads +24 and +28.
                                                                                                    first[0] = buffer[k + 12 * (a + 1)];
                                                                                                    first[1] = buffer[k + 12 * (a + 1) + 1];
                                                                                                    first[2] = buffer[k + 12 * (a + 1) + 2];
                                                                                                    first[3] = buffer[k + 12 * (a + 1) + 3];
                                                                                                    Array.Reverse(first);

                                                                                                    int firstChunk = BitConverter.ToInt32(first, 0);

                                                                                                    byte[] perChunk = new byte[4];
                                                                                                    perChunk[0] = buffer[k + 16 + a * 12];
                                                                                                    perChunk[1] = buffer[k + 16 + a * 12 + 1];
                                                                                                    perChunk[2] = buffer[k + 16 + a * 12 + 2];
                                                                                                    perChunk[3] = buffer[k + 16 + a * 12 + 3];
                                                                                                    Array.Reverse(perChunk);

                                                                                                    int samplesPerChunk = BitConverter.ToInt32(perChunk, 0);

                                                                                                    // Hashtable.Add throws on a repeated first_chunk
                                                                                                    // value, and the catch turns that into
                                                                                                    // PARSING_META_DATA_FATAL_ERROR.
                                                                                                    sampleCountInOneChunk.Add(firstChunk, samplesPerChunk);
                                                                                                }

                                                                                                // Success returns at once if this completes the set;
                                                                                                // otherwise the scan continues to look for the other
                                                                                                // tables.
                                                                                                isStscProcessed = true;
                                                                                                if (isStcoProcessed && isStscProcessed && isStszProcessed)
                                                                                                {
                                                                                                    return State.ErrorCode.ALL_RIGTH;
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                //'stsz' atomn processing started
                                                                                                char z = (char)buffer[k + 3];
                                                                                                // The fourth letter was not 'c', so only 'z' is
                                                                                                // accepted here; other types starting 's','t','s'
                                                                                                // are skipped.
                                                                                                if (z.Equals('z'))
                                                                                                {

                                                                                                    //see "stsz" structure in the ISO description.
                                                                                                    if (k + 11 >= buffer.Length)
                                                                                                    {
                                                                                                        break;
                                                                                                    }

                                                                                                    //first uint32 in "stsz" is version + flags
                                                                                                    //second uint32 is sample_Size

                                                                                                    byte[] szSCount = new byte[4];
                                                                                                    // In 'stsz', sample_size sits at +8 to +11, the
                                                                                                    // sample count at +12 and the per-sample sizes from
                                                                                                    // +16.
                                                                                                    szSCount[0] = buffer[k + 8];
                                                                                                    szSCount[1] = buffer[k + 9];
                                                                                                    szSCount[2] = buffer[k + 10];
                                                                                                    szSCount[3] = buffer[k + 11];
                                                                                                    Array.Reverse(szSCount);

                                                                                                    int sampleSizeInAll = BitConverter.ToInt32(szSCount, 0);

                                                                                                    // A non-zero sample_size means every sample shares
                                                                                                    // that size and no per-sample list follows. That
                                                                                                    // case is refused with CAN_NOT_PARSE_META_DATA.
                                                                                                    if (sampleSizeInAll == 0)
                                                                                                    {
                                                                                                        //next must be 4 - bytes impile count of samples
                                                                                                        byte[] szCount = new byte[4];
                                                                                                        // These four bytes have no bounds check of their
                                                                                                        // own; past the end of the buffer they throw and
                                                                                                        // become PARSING_META_DATA_FATAL_ERROR.
                                                                                                        szCount[0] = buffer[k + 12];
                                                                                                        szCount[1] = buffer[k + 13];
                                                                                                        szCount[2] = buffer[k + 14];
                                                                                                        szCount[3] = buffer[k + 15];
                                                                                                        Array.Reverse(szCount);

                                                                                                        int szCnt = BitConverter.ToInt32(szCount, 0);

                                                                                                        for (int b = 0; b < szCnt; b++)
                                                                                                        {
                                                                                                            //to end of the stsz atomn
                                                                                                            if (k + 20 + b * 4 >= buffer.Length)
                                                                                                            {
                                                                                                                // Size b occupies +16+4b to +19+4b, and it is read
                                                                                                                // only if byte +20+4b exists; otherwise reading
                                                                                                                // stops with the sizes gathered so far.
                                                                                                                break;
                                                                                                            }

                                                                                                            //2 * Uint32 version + flags, sample_size

                                                                                                            byte[] m = new byte[4];
                                                                                                            m[0] = buffer[k + 16 + b * 4];
                                                                                                            m[1] = buffer[k + 16 + b * 4 + 1];
                                                                                                            m[2] = buffer[k + 16 + b * 4 + 2];
                                                                                                            m[3] = buffer[k + 16 + b * 4 + 3];
                                                                                                            Array.Reverse(m);

                                                                                                            // Sizes are kept as signed 32-bit values, in table
                                                                                                            // order.
                                                                                                            int size = BitConverter.ToInt32(m, 0);

                                                                                                            sampleSize.Add(size);
                                                                                                        }
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        return State.ErrorCode.CAN_NOT_PARSE_META_DATA;
                                                                                                    }

                                                                                                    // The flag is set even when the count was 0 and
                                                                                                    // nothing was added; ParseAudioTable rejects the
                                                                                                    // empty list afterwards.
                                                                                                    isStszProcessed = true;
                                                                                                    if (isStcoProcessed && isStscProcessed && isStszProcessed)
                                                                                                    {
                                                                                                        return State.ErrorCode.ALL_RIGTH;
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // The third letter is not 's', so this path checks
                                                                                            // for 'stco'.
                                                                                            char co = (char)buffer[k + 2];
                                                                                            if (co.Equals('c'))
                                                                                            {

                                                                                                if (k + 3 >= buffer.Length)
                                                                                                {
                                                                                                    break;
                                                                                                }
                                                                                                char fourth = (char)buffer[k + 3];
                                                                                                if (fourth.Equals('o'))
                                                                                                {
                                                                                                    //stco atomn processing started
                                                                                                    //to start of the atomn
                                                                                                    if (k + 11 >= buffer.Length)
                                                                                                    {
                                                                                                        break;
                                                                                                    }
                                                                                                    // In 'stco', +8 holds the entry count and the 4-byte
                                                                                                    // chunk offsets start at +12.
                                                                                                    byte[] szCount = new byte[4];
                                                                                                    szCount[0] = buffer[k + 8];
                                                                                                    szCount[1] = buffer[k + 9];
                                                                                                    szCount[2] = buffer[k + 10];
                                                                                                    szCount[3] = buffer[k + 11];
                                                                                                    Array.Reverse(szCount);

                                                                                                    int cnt = BitConverter.ToInt32(szCount, 0);

                                                                                                    for (int l = 0; l < cnt; l++)
                                                                                                    {
                                                                                                        //to end of the stco atomn
                                                                                                        if (k + 16 + l * 4 >= buffer.Length)
                                                                                                        {
                                                                                                            // An offset is read only when the byte after it is
                                                                                                            // inside the buffer; otherwise the loop stops with
                                                                                                            // the offsets gathered so far.
                                                                                                            break;
                                                                                                        }

                                                                                                        byte[] temp = new byte[4];
                                                                                                        temp[0] = buffer[k + 12 + l * 4];
                                                                                                        temp[1] = buffer[k + 12 + l * 4 + 1];
                                                                                                        temp[2] = buffer[k + 12 + l * 4 + 2];
                                                                                                        temp[3] = buffer[k + 12 + l * 4 + 3];
                                                                                                        Array.Reverse(temp);

                                                                                                        // Offsets are positions in the whole file, not in
                                                                                                        // buffer, and are stored as signed 32-bit values.
                                                                                                        int offset = BitConverter.ToInt32(temp, 0);

                                                                                                        chunkOffset.Add(offset);
                                                                                                    }

                                                                                                    isStcoProcessed = true;
                                                                                                    if (isStcoProcessed && isStscProcessed && isStszProcessed)
                                                                                                    {
                                                                                                        return State.ErrorCode.ALL_RIGTH;
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }


                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                }

                //the last or unexpected structure
                if (isStcoProcessed && isStscProcessed && isStszProcessed)
                {
                    // Reached after every loop has run out, including inner loops cut short by
                    // bounds breaks; success still needs all three tables.
                    return State.ErrorCode.ALL_RIGTH;
                }

                #endregion

                // This is also the result when no 'tkhd' matched trackID, or when no 'soun'
                // handler followed it.
                return State.ErrorCode.CAN_NOT_PARSE_META_DATA;

            }
            catch (Exception)
            {
                return State.ErrorCode.PARSING_META_DATA_FATAL_ERROR;
            }
        }//ends parse

    }//ends class 
}
