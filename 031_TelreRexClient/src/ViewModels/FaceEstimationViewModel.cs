/*
 * Aggregates up to ten age, gender and emotion samples for one face: age is their mean, gender and
 * emotion are the most frequent values, and two tooltips list each value's share. AddEstimation
 * appends one sample to all three lists together and recomputes every figure, so the lists always
 * have equal length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TelreRex.Client.SDK;
using TelreRex.UICommon;

namespace TelreRex.Client.ViewModels
{
    public class FaceEstimationViewModel : NotifyObject
    {
        /// <summary>
        /// Filled only by AddEstimation; the count of _ages also serves as the ten-sample cap.
        /// </summary>
        private readonly List<float> _ages = new();
        private readonly List<Gender> _genders = new();
        private readonly List<Emotion> _emotions = new();

        private int _age;
        private float _preciseAge;
        private Gender _gender;
        private Emotion _emotion;

        public float PreciseAge
        {
            get => _preciseAge;
            private set => SetProperty(ref _preciseAge, value);
        }

        public int Age
        {
            get => _age;
            private set => SetProperty(ref _age, value);
        }

        public Gender Gender
        {
            get => _gender;
            private set => SetProperty(ref _gender, value);
        }

        public Emotion Emotion
        {
            get => _emotion;
            private set => SetProperty(ref _emotion, value);
        }

        /// <summary>
        /// Null before any sample. _ages grows together with _genders, so Min and Max never see an
        /// empty list. Percentages are truncated and groups appear in first-seen order, e.g. Male,
        /// Female, Female prints 33% then 66%.
        /// </summary>
        public string AgeGenderBreakdownTooltip
        {
            get
            {
                if (_genders.Count == 0)
                {
                    return null;
                }

                var sb = new StringBuilder();
                foreach (var gender in _genders.GroupBy(x => x))
                {
                    int genderPercent = GetPercent(gender.Count(), _genders.Count);
                    sb.AppendLine($"{GetFriendlyName(gender.Key)} = {genderPercent}%");
                }

                sb.AppendLine();

                int minAge = (int) Math.Round(_ages.Min());
                int maxAge = (int) Math.Round(_ages.Max());
                sb.AppendLine($"Возраст {Age} лет, {minAge} - {maxAge}");

                return TextHelper.TrimEnd(sb).ToString();
            }
        }

        public string EmotionBreakdownTooltip
        {
            get
            {
                if (_emotions.Count == 0)
                {
                    return null;
                }

                var sb = new StringBuilder();
                foreach (var emotion in _emotions.GroupBy(x => x))
                {
                    int emotionPercent = GetPercent(emotion.Count(), _emotions.Count);
                    sb.AppendLine($"{GetFriendlyName(emotion.Key)} = {emotionPercent}%");
                }

                return TextHelper.TrimEnd(sb).ToString();
            }
        }

        /// <summary>
        /// Any value other than those listed, including Unknown, maps to the no-data label; the
        /// emotion overload below works the same way.
        /// </summary>
        public static string GetFriendlyName(Gender g)
        {
            return g switch
            {
                Gender.Male => "Мужчина",
                Gender.Female => "Женщина",
                _ => "Нет данных",
            };
        }

        public static string GetFriendlyName(Emotion e)
        {
            return e switch
            {
                Emotion.Neutral => "Нейтральный",
                Emotion.Happiness => "Счастливый",
                Emotion.Annoyance => "Недовольный",
                Emotion.Sadness => "Грустный",
                Emotion.Surprise => "Удивлённый",
                _ => "Нет данных",
            };
        }

        private static int GetPercent(int x, int y)
        {
            return (int) (100f * x / y);
        }

        /// <summary>
        /// Age rounds the mean with Math.Round's default to-even rule: 30 and 31 average 30.5 and
        /// give 30, while 30, 31 and 33 give 31. On a tie for most frequent gender or emotion the
        /// value seen first wins, because GroupBy keeps first-appearance order and
        /// OrderByDescending is stable, e.g. Male, Female yields Male.
        /// </summary>
        public void AddEstimation(FaceEstimationData estimation)
        {
            // The eleventh and later samples are dropped without any change notification.
            if (_ages.Count >= 10)
                return;
            
            _ages.Add(estimation.Age);
            _genders.Add(estimation.Gender);
            _emotions.Add(estimation.Emotion);

            PreciseAge = _ages.Average();
            Age = (int) Math.Round(PreciseAge);

            Gender = _genders.GroupBy(x => x)
                             .OrderByDescending(x => x.Count())
                             .First().Key;
            Emotion = _emotions.GroupBy(x => x)
                               .OrderByDescending(x => x.Count())
                               .First().Key;

            OnPropertyChanged(nameof(AgeGenderBreakdownTooltip));
            OnPropertyChanged(nameof(EmotionBreakdownTooltip));
        }
    }
}
