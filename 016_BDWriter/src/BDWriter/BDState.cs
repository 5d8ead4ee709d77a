/*
 * Status codes numbered 0 to 8; bdsNone, eOk and Success are aliases of FM_OK, so all three equal
 * 0.
 */
namespace BDWriter
{
    public enum BDState
    {
        FM_OK,
        FM_ERROR,
        FM_ERROR_PATH,
        UNKNOWN_ERROR,
        INPUT_PARAMS_ERROR,
        CAN_NOT_OPEN_FILE,
        CAN_NOT_REMUX_FILE,
        CAN_NOT_ADD_STRUCTURE_ELEMENTS,
        CAN_NOT_CREATE_PICTURE,
        bdsNone = FM_OK,
        eOk = FM_OK,
        Success = FM_OK
    }
}
