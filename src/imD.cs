/*
 * Holds one public integer, _col, for use by other scripts.
 */
using UnityEngine;

public class imD : MonoBehaviour
{
    public int _col;
}
