/*
 * Declares a memberless Unity PropertyAttribute that serialized fields can carry as a marker.
 */
using UnityEngine;

public class AspectAttribute : PropertyAttribute
{

}
