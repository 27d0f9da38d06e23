/*
 * Property attribute that holds no data; only its presence matters.
 */
using UnityEngine;

public class FlagMask : PropertyAttribute
{
  public FlagMask ()
  {
    //Empty
  }
}
