/*
 * Names numeric error results, counting from SUCCESS as 0 up to FLASH_TIMEOUT as 9, with
 * UNKNOWN_ERROR set apart at 100.
 */
namespace MelriZa
{
    public enum CC_ERROR_CODE
    {
        SUCCESS,
        INVALID_HANDLE,
        FILE_NOT_FOUND,
        SEND_CMD_FAILED,
        READ_DATA_FAILED,
        VERIFY_FAILED,
        FLASH_FAILED,
        SHAKE_HANDLE_FAILED,
        CRC_CHECK_FAILED,
        FLASH_TIMEOUT,
        UNKNOWN_ERROR=100,
    }
}
