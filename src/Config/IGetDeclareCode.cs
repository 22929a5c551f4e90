/*
 * Contract for types that return a declaration code string.
 */
namespace CoreKit.Config
{
    public interface IGetDeclareCode
    {
        string GetDeclareCode();
    }
}
