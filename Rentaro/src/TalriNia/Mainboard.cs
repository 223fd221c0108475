/*
 * Declares an internal class whose parameterless constructor sets no state.
 */
using Newtonsoft.Json;

namespace TalriNia
{
    class Mainboard
    {
        public Mainboard()
        {
        }
    }
}
