// Stand-in for Anti-Cheat Toolkit's detectors (CodeStage.AntiCheat.Detectors): nothing tampers here, so they never fire.
namespace CodeStage.AntiCheat.Detectors
{
    public static class SpeedHackDetector
    {
        public static void StartDetection(System.Action callback) { }
    }

    public static class ObscuredCheatingDetector
    {
        public static void StartDetection(System.Action callback) { }
    }

    public static class InjectionDetector
    {
        public static void StartDetection(System.Action callback) { }
    }
}
