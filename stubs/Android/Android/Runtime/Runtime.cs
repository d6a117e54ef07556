// Stand-in for Mono.Android's Android.Runtime: the [GeneratedEnum] marker on enum parameters of bound methods.
using System;

namespace Android.Runtime
{
	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}
}
