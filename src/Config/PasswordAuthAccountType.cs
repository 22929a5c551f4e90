/*
 * Password account kinds: email, phone, or both.
 */
namespace CoreKit.Config
{
    public enum PasswordAuthAccountType
    {
        Email,
        Phone,
        PhoneAndEmail
    }
}
