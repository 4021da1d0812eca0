/*
 * Declares an empty public class with no members or behaviour.
 */
namespace NOMNAMESPACE
{
    public class NOMCLASSE
    {
    }
}
