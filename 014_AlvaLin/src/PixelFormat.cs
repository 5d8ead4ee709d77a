namespace AlvaLin
{
    /// <summary>
    /// Members are numbered by position from FM_PIX_FMT_NONE = -1, so FM_PIX_FMT_YUV420P is 0,
    /// FM_PIX_FMT_RGB24 is 2 and FM_PIX_FMT_BGRA is 30. Inserting, removing or reordering a member
    /// shifts every later value. A zero-initialised field reads as FM_PIX_FMT_YUV420P, not NONE.
    /// </summary>
    public enum PixelFormat
    {
        FM_PIX_FMT_NONE = -1,
        /// <summary>
        /// Bits per pixel are 8 for Y plus the chroma averaged over its block. For 4:2:0 that is 8
        /// + 2*8/4 = 12, so a 1920x1080 frame takes 1920*1080*12/8 = 3,110,400 bytes.
        /// </summary>
        FM_PIX_FMT_YUV420P,   ///< planar YUV 4:2:0, 12bpp, (1 Cr & Cb sample per 2x2 Y samples)
        FM_PIX_FMT_YUYV422,   ///< packed YUV 4:2:2, 16bpp, Y0 Cb Y1 Cr

        FM_PIX_FMT_RGB24,     ///< packed RGB 8:8:8, 24bpp, RGBRGB...
        FM_PIX_FMT_BGR24,     ///< packed RGB 8:8:8, 24bpp, BGRBGR...

        FM_PIX_FMT_YUV422P,   ///< planar YUV 4:2:2, 16bpp, (1 Cr & Cb sample per 2x1 Y samples)
        FM_PIX_FMT_YUV444P,   ///< planar YUV 4:4:4, 24bpp, (1 Cr & Cb sample per 1x1 Y samples)
        /// <summary>
        /// 8 + 2*8/16 = 9 bits per pixel.
        /// </summary>
        FM_PIX_FMT_YUV410P,   ///< planar YUV 4:1:0,  9bpp, (1 Cr & Cb sample per 4x4 Y samples)
        FM_PIX_FMT_YUV411P,   ///< planar YUV 4:1:1, 12bpp, (1 Cr & Cb sample per 4x1 Y samples)
        FM_PIX_FMT_GRAY8,     ///<        Y        ,  8bpp
        FM_PIX_FMT_MONOWHITE, ///<        Y        ,  1bpp, 0 is white, 1 is black
        FM_PIX_FMT_MONOBLACK, ///<        Y        ,  1bpp, 0 is black, 1 is white
        FM_PIX_FMT_PAL8,      ///< 8 bit with PIX_FMT_RGB32 palette
        FM_PIX_FMT_YUVJ420P,  ///< planar YUV 4:2:0, 12bpp, full scale (JPEG), deprecated in favor of FM_PIX_FMT_YUV420P and setting color_range
        FM_PIX_FMT_YUVJ422P,  ///< planar YUV 4:2:2, 16bpp, full scale (JPEG), deprecated in favor of FM_PIX_FMT_YUV422P and setting color_range
        FM_PIX_FMT_YUVJ444P,  ///< planar YUV 4:4:4, 24bpp, full scale (JPEG), deprecated in favor of FM_PIX_FMT_YUV444P and setting color_range
        FM_PIX_FMT_XVMC_MPEG2_MC,///< XVideo Motion Acceleration via common packet passing
        FM_PIX_FMT_XVMC_MPEG2_IDCT,
        FM_PIX_FMT_UYVY422,   ///< packed YUV 4:2:2, 16bpp, Cb Y0 Cr Y1
        FM_PIX_FMT_UYYVYY411, ///< packed YUV 4:1:1, 12bpp, Cb Y0 Y1 Cr Y2 Y3
        FM_PIX_FMT_BGR8,      ///< packed RGB 3:3:2,  8bpp, (msb)2B 3G 3R(lsb)
        /// <summary>
        /// Two 4-bit pixels share one byte, so a row of w pixels needs (w + 1) / 2 bytes.
        /// </summary>
        FM_PIX_FMT_BGR4,      ///< packed RGB 1:2:1 bitstream,  4bpp, (msb)1B 2G 1R(lsb), a byte contains two pixels, the first pixel in the byte is the one composed by the 4 msb bits
        FM_PIX_FMT_BGR4_BYTE, ///< packed RGB 1:2:1,  8bpp, (msb)1B 2G 1R(lsb)
        FM_PIX_FMT_RGB8,      ///< packed RGB 3:3:2,  8bpp, (msb)2R 3G 3B(lsb)
        FM_PIX_FMT_RGB4,      ///< packed RGB 1:2:1 bitstream,  4bpp, (msb)1R 2G 1B(lsb), a byte contains two pixels, the first pixel in the byte is the one composed by the 4 msb bits
        FM_PIX_FMT_RGB4_BYTE, ///< packed RGB 1:2:1,  8bpp, (msb)1R 2G 1B(lsb)
        FM_PIX_FMT_NV12,      ///< planar YUV 4:2:0, 12bpp, 1 plane for Y and 1 plane for the UV components, which are interleaved (first byte U and the following byte V)
        FM_PIX_FMT_NV21,      ///< as above, but U and V bytes are swapped

        FM_PIX_FMT_ARGB,      ///< packed ARGB 8:8:8:8, 32bpp, ARGBARGB...
        FM_PIX_FMT_RGBA,      ///< packed RGBA 8:8:8:8, 32bpp, RGBARGBA...
        FM_PIX_FMT_ABGR,      ///< packed ABGR 8:8:8:8, 32bpp, ABGRABGR...
        FM_PIX_FMT_BGRA,      ///< packed BGRA 8:8:8:8, 32bpp, BGRABGRA...

        FM_PIX_FMT_GRAY16BE,  ///<        Y        , 16bpp, big-endian
        FM_PIX_FMT_GRAY16LE,  ///<        Y        , 16bpp, little-endian
        FM_PIX_FMT_YUV440P,   ///< planar YUV 4:4:0 (1 Cr & Cb sample per 1x2 Y samples)
        FM_PIX_FMT_YUVJ440P,  ///< planar YUV 4:4:0 full scale (JPEG), deprecated in favor of FM_PIX_FMT_YUV440P and setting color_range
        /// <summary>
        /// The A plane adds 8 to the 12 of 4:2:0, giving 20.
        /// </summary>
        FM_PIX_FMT_YUVA420P,  ///< planar YUV 4:2:0, 20bpp, (1 Cr & Cb sample per 2x2 Y & A samples)
        FM_PIX_FMT_VDPAU_H264,///< H.264 HW decoding with VDPAU, data[0] contains a vdpau_render_state struct which contains the bitstream of the slices as well as various fields extracted from headers
        FM_PIX_FMT_VDPAU_MPEG1,///< MPEG-1 HW decoding with VDPAU, data[0] contains a vdpau_render_state struct which contains the bitstream of the slices as well as various fields extracted from headers
        FM_PIX_FMT_VDPAU_MPEG2,///< MPEG-2 HW decoding with VDPAU, data[0] contains a vdpau_render_state struct which contains the bitstream of the slices as well as various fields extracted from headers
        FM_PIX_FMT_VDPAU_WMV3,///< WMV3 HW decoding with VDPAU, data[0] contains a vdpau_render_state struct which contains the bitstream of the slices as well as various fields extracted from headers
        FM_PIX_FMT_VDPAU_VC1, ///< VC-1 HW decoding with VDPAU, data[0] contains a vdpau_render_state struct which contains the bitstream of the slices as well as various fields extracted from headers
        FM_PIX_FMT_RGB48BE,   ///< packed RGB 16:16:16, 48bpp, 16R, 16G, 16B, the 2-byte value for each R/G/B component is stored as big-endian
        FM_PIX_FMT_RGB48LE,   ///< packed RGB 16:16:16, 48bpp, 16R, 16G, 16B, the 2-byte value for each R/G/B component is stored as little-endian

        /// <summary>
        /// Each pixel here is 2 bytes: 5+6+5 = 16 or 1+5+5+5 = 16 bits.
        /// </summary>
        FM_PIX_FMT_RGB565BE,  ///< packed RGB 5:6:5, 16bpp, (msb)   5R 6G 5B(lsb), big-endian
        FM_PIX_FMT_RGB565LE,  ///< packed RGB 5:6:5, 16bpp, (msb)   5R 6G 5B(lsb), little-endian
        FM_PIX_FMT_RGB555BE,  ///< packed RGB 5:5:5, 16bpp, (msb)1A 5R 5G 5B(lsb), big-endian, most significant bit to 0
        FM_PIX_FMT_RGB555LE,  ///< packed RGB 5:5:5, 16bpp, (msb)1A 5R 5G 5B(lsb), little-endian, most significant bit to 0

        FM_PIX_FMT_BGR565BE,  ///< packed BGR 5:6:5, 16bpp, (msb)   5B 6G 5R(lsb), big-endian
        FM_PIX_FMT_BGR565LE,  ///< packed BGR 5:6:5, 16bpp, (msb)   5B 6G 5R(lsb), little-endian
        FM_PIX_FMT_BGR555BE,  ///< packed BGR 5:5:5, 16bpp, (msb)1A 5B 5G 5R(lsb), big-endian, most significant bit to 1
        FM_PIX_FMT_BGR555LE,  ///< packed BGR 5:5:5, 16bpp, (msb)1A 5B 5G 5R(lsb), little-endian, most significant bit to 1

        FM_PIX_FMT_VAAPI_MOCO,///< HW acceleration through VA API at motion compensation entry-point, Picture.data[3] contains a vaapi_render_state struct which contains macroblocks as well as various fields extracted from headers
        FM_PIX_FMT_VAAPI_IDCT,///< HW acceleration through VA API at IDCT entry-point, Picture.data[3] contains a vaapi_render_state struct which contains fields extracted from headers
        FM_PIX_FMT_VAAPI_VLD,///< HW decoding through VA API, Picture.data[3] contains a vaapi_render_state struct which contains the bitstream of the slices as well as various fields extracted from headers

        /// <summary>
        /// In this group the LE member comes before its BE twin, the reverse of the GRAY16, RGB48
        /// and 565/555 pairs above, so the pairs cannot be matched by one fixed offset.
        /// </summary>
        FM_PIX_FMT_YUV420PLE,///< planar YUV 4:2:0, 12bpp, little-endian

        FM_PIX_FMT_YUV420PBE,///< planar YUV 4:2:0, 12bpp, big-endian
        
        FM_PIX_FMT_YUV422PLE,///< planar YUV 4:2:2, 16bpp, little-endian
        FM_PIX_FMT_YUV422PBE,///< planar YUV 4:2:2, 16bpp, big-endian
        FM_PIX_FMT_YUV444PLE,///< planar YUV 4:4:4, 24bpp, little-endian
        FM_PIX_FMT_YUV444PBE,///< planar YUV 4:4:4, 24bpp, big-endian
        /// <summary>
        /// Counts the members from FM_PIX_FMT_YUV420P on, so it equals 60. NONE is not included,
        /// and valid formats run from 0 to 59.
        /// </summary>
        FM_PIX_FMT_NB        ///< number of pixel formats, DO NOT USE THIS if you want to link with shared libav* because the number of formats might differ between versions
    };
}
