/*
 * Unity property attribute that carries an optional type in EnumType.
 */
using System;
using UnityEngine;

public class AudioAttribute : PropertyAttribute
{
   /// <summary>
   /// Omitting the argument leaves EnumType null.
   /// </summary>
   public AudioAttribute(System.Type enumType = null)
   {
      EnumType = enumType;
   }

   public Type EnumType { get; set; }
}
