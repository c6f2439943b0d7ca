// Stand-in for the Boo language runtime's list that the editor code builds: a plain generic list.
namespace Boo.Lang
{
    public class List<T> : System.Collections.Generic.List<T>
    {
    }
}
