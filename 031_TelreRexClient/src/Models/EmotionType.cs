/*
 * Pairs an Emotion value with a Russian display label chosen in GetName. Unknown gets a no-data
 * label, and any value outside the six handled cases makes the constructor throw
 * ArgumentOutOfRangeException.
 */
using System;
using TelreRex.Client.SDK;

namespace TelreRex.Client.Models
{
	public class EmotionType : NotifyObject
	{
		public Emotion Emotion { get; }

		public string EmotionName { get; }

		public EmotionType(Emotion emotion)
		{
			Emotion = emotion;

			EmotionName = GetName(emotion);
		}

		private static string GetName(Emotion emotion)
		{
			switch (emotion)
			{
				case Emotion.Neutral:
					return "Нейтральный";
				case Emotion.Happy:
					return "Счастливый";
				case Emotion.Angry:
					return "Недовольный";
				case Emotion.Sad:
					return "Грустный";
				case Emotion.Surprise:
					return "Удивлённый";
				case Emotion.Unknown:
					return "Нет данных";
				default:
					throw new ArgumentOutOfRangeException(nameof(emotion), emotion, null);
			}
		}
	}
}
