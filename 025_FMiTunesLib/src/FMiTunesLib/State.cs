/*
 * Defines the long-backed result codes that iTunesProcessor methods return: zero means success,
 * and each failure kind has its own code from 101 upward.
 */
namespace FMiTunesLib
{
    public class State        
    {
        public enum ErrorCode : long
        {
            ALL_RIGHT = 0,
            /// <summary>
            /// ok shares the value 0 with ALL_RIGHT, so the two names compare equal.
            /// </summary>
            ok = ALL_RIGHT,
            SOME_VAL_NOT_DEF = 101,
            CAN_NOT_ADD_TRACK = 102,
            CAN_NOT_FIND_PLAYLIST = 103,
            CAN_NOT_FIND_TRACK = 104,
            CAN_NOT_DELETE_TRACK = 105,
            CAN_NOT_CREATE_PLAYLIST = 106,
            CAN_NOT_DELETE_PLAYLIST = 107,
            CAN_NOT_GET_TRACK_NAMES = 108,
            CAN_NOT_GET_PLAYLIST_NAMES = 109,
            CAN_NOT_GET_TRACK_PROPERTIES = 110, 
            CAN_NOT_INITIALIZE_ITUNES = 111,
            CAN_NOT_DETECT_ITUNES = 112,
        }
    }
}
