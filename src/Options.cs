/*
 * Singleton component with no behaviour; its Awake is empty.
 */
using UnityEngine;
public class Options : Singleton<Options>
{
    private void Awake()
    {
    }
}
