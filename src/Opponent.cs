/*
 * Declares an empty public class with no members or behaviour.
 */
#pragma warning disable 1591

namespace HDT.Plugins.DataReaper
{
    public class Opponent
    {
    }
}
