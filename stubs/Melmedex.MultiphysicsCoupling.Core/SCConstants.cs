// Stand-in for the coupling core's constants.
namespace Melmedex.MultiphysicsCoupling.Core
{
    public static class SCConstants
    {
        /// <summary>The key under which a coupling container holds its data objects.</summary>
        public const string MagicKey = "SystemCouplingData";

        public const string SetupContainerType = "Melmedex.MultiphysicsCoupling.Core.Addin:Setup";

        public const string SolutionContainerType = "Melmedex.MultiphysicsCoupling.Core.Addin:Solution";
    }
}
