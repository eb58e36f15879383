/*
 * Tallies mask readings for one face as with-mask, without-mask and unknown counts up to a
 * combined cap of ten, exposing a majority verdict and a percentage breakdown for a tooltip.
 */
using System.Text;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
    public class FaceAttributesViewModel : NotifyObject
    {
        private int _unknownMask;
        private int _noMask;
        private int _hasMask;
        /// <summary>
        /// Stays null until a sample with a known mask value arrives or a caller sets it; unknown
        /// samples never change it.
        /// </summary>
        private bool? _isInMask;

        public bool? IsInMask
        {
            get => _isInMask;
            set => SetProperty(ref _isInMask, value);
        }

        /// <summary>
        /// Null before any sample. Percentages are truncated, so they can total under 100: one
        /// sample of each gives 33% three times.
        /// </summary>
        public string IsInMaskBreakdownTooltip
        {
            get
            {
                int total = _unknownMask + _hasMask + _noMask;
                if (total == 0)
                {
                    return null;
                }

                var sb = new StringBuilder();
                int noMask = GetPercent(_noMask, total);
                sb.AppendLine($"Без маски = {noMask}%");

                int hasMask = GetPercent(_hasMask, total);
                sb.AppendLine($"В маске = {hasMask}%");

                int unknownMask = GetPercent(_unknownMask, total);
                sb.AppendLine($"Неизвестно = {unknownMask}%");

                return TextHelper.TrimEnd(sb).ToString();
            }
        }

        private static int GetPercent(int x, int y)
        {
            return (int) (100f * x / y);
        }

        public void AddAttributes(FaceAttributesData attributes)
        {
            // Once ten samples of any kind are counted, later ones are ignored and the verdict
            // stops changing.
            if (_unknownMask + _hasMask + _noMask >= 10)
                return;
            
            if (attributes.IsInMask.HasValue)
            {
                if (attributes.IsInMask.Value)
                {
                    _hasMask++;
                }
                else
                {
                    _noMask++;
                }

                // A tie counts as no mask, e.g. one with and one without gives false.
                IsInMask = _hasMask > _noMask;
            }
            else
            {
                _unknownMask++;
            }

            OnPropertyChanged(nameof(IsInMaskBreakdownTooltip));
        }
    }
}
