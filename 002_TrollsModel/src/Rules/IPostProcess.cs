/*
 * Assembly-internal contract for objects that offer a parameterless PostProcess step.
 */
namespace TrollsModel.Rules
{
	interface IPostProcess
	{
		void PostProcess();
	}
}
