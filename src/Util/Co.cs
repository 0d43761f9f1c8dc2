/*
 * Hands a routine to the plugin instance; Awake must have set Instance, and the routine stops with
 * that component.
 */
using System.Collections;

namespace SquadKits.Util
{
    /// <summary>Run a coroutine from anywhere on the plugin's behaviour.</summary>
    public static class Co
    {
        public static void Run(IEnumerator routine)
        {
            SquadKitsPlugin.Instance.StartCoroutine(routine);
        }
    }
}
