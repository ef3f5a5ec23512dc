/*
 * Component that only carries an integer TypeID set in the inspector.
 */
using UnityEngine;

public class HexObject : MonoBehaviour
{
    public int TypeID;
}
