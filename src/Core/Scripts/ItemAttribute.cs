/*
 * Member-less marker derived from Unity's PropertyAttribute, for tagging serialized fields.
 */
using UnityEngine;

public class ItemAttribute : PropertyAttribute
{

}
