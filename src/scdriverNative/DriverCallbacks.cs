/*
 * Delegate types for native callbacks, which pass byte counts and connection handles as pointers.
 */
namespace scdriverNative
{
    internal unsafe delegate void BULK_TRANSFER_CALLBACK(int* nBytes, int* nTotalBytes);
    internal unsafe delegate void CONNECTION_STATE_CALLBACK(void* conn, void* userData);
}
