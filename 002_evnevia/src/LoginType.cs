/*
 * Lists the kinds of identity a user can sign in with.
 */
namespace evnevia
{
    public enum LoginType
    {
        AutodeskId,
        CustomerUserId
    }
}
