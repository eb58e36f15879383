/*
 * Rejects one analysis frame-rate mode when its frame number is below a minimum. Both the input
 * and the reference are (mode, number) pairs.
 */
using System;
using ConfigGUI.Model.Data;

namespace ConfigGUI.Model.Analytics.Validators
{
    public class FrameRateChecker : BaseCheckerInside<(AnalysisFrameRate, int), (AnalysisFrameRate, int)>
    {
        internal FrameRateChecker(Func<(AnalysisFrameRate, int)> inputValue, (AnalysisFrameRate, int) checkValue)
            : base(inputValue, checkValue)
        {
            Checker = CheckFrameRate()!;
        }

        private Predicate<CheckerArgs<(AnalysisFrameRate, int)>> CheckFrameRate()
        {
            return x =>
            {
                // Reads the mode and the number in one call so that both come from the same state.
                var (frame, frameNumber) = x.Value();

                // With (UseFps, 4): UseFps with 3 fails, UseFps with 4 passes, and any
                // other mode passes regardless of the number.
                if (frame == CheckValue.Item1 && frameNumber < CheckValue.Item2)
                    return false;

                return true;
            };
        }

        public override string GetError()
        {
            // Calls the getter again to name the current mode; after a failed check that mode
            // equals CheckValue.Item1.
            return $"Частота анализа не должна быть {GetEnumDescription(InputValue().Item1)} или fps >= {CheckValue.Item2}";
        }
    }
}
