using System;
using ProtoBuf;
using TrollsModel.Rules;

namespace TrollsModel.Rules
{
	/// <summary>
	/// Define the explicit color of the entity, and all it's children (visual effects, etc...).
	/// </summary>
	[ProtoContract(SkipConstructor = true)]
	public class BuffFxRule
	{
		/// <summary>
		/// Gets or sets the color that overrides the current color of the entity, normally all white (1,1,1).
		/// </summary>
		/// <value>The color of the entity.</value>
		[ProtoMember(1)]
		public Single[] Color;
		
		/// <summary>
		/// <para>Controls how much gray out the color. Default value: 0.</para>
		/// <para>In range [0.0, 1.0]</para></summary>
		[ProtoMember(2)]
		public Single Decolor;
		
		/// <summary>
		/// <para>Controls how overbright the color is. Default value: 0. </para>
		/// <para>In range [0.0, 6.0]</para></summary>
		[ProtoMember(3)]
		public Single Overbright;
		
		/// <summary>
		/// Tags 4 to 6 are unused; keep them free.
		/// </summary>
		[ProtoMember(7)]
		public BuffFxVisualRule[] Visuals;
		
		[ProtoMember(8)]
		public BuffFxVisualRule[] OnExpired;
	}
}
