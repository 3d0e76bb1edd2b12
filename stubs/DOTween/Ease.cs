// Part of the DOTween stand-in: the easing functions.
using System;

namespace DG.Tweening
{
	public enum Ease
	{
		Unset,
		Linear,
		InSine,
		OutSine,
		InOutSine,
		InQuad,
		OutQuad,
		InOutQuad,
		InCubic,
		OutCubic,
		InOutCubic,
		InQuart,
		OutQuart,
		InOutQuart,
		InQuint,
		OutQuint,
		InOutQuint,
		InExpo,
		OutExpo,
		InOutExpo,
		InCirc,
		OutCirc,
		InOutCirc,
		InElastic,
		OutElastic,
		InOutElastic,
		InBack,
		OutBack,
		InOutBack,
		InBounce,
		OutBounce,
		InOutBounce,
		Flash,
		InFlash,
		OutFlash,
		InOutFlash,
		INTERNAL_Zero,
		INTERNAL_Custom
	}

	/// <summary>
	/// Maps the elapsed fraction of a tween (0..1) to the fraction of its change. Back uses an
	/// overshoot of 1.70158, Elastic an amplitude of 1 and a period of 0.3 (0.45 in-out); Flash
	/// goes to the end, back to the start and to the end again.
	/// </summary>
	internal static class EaseMath
	{
		const double Overshoot = 1.70158;

		public static double Evaluate(Ease ease, double t)
		{
			switch (ease)
			{
			case Ease.Linear: case Ease.INTERNAL_Custom: return t;
			case Ease.InSine: return 1 - Math.Cos(t * Math.PI / 2);
			case Ease.OutSine: return Math.Sin(t * Math.PI / 2);
			case Ease.InOutSine: return -(Math.Cos(Math.PI * t) - 1) / 2;
			case Ease.InQuad: return t * t;
			case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
			case Ease.InOutQuad: return InOut(t, 2);
			case Ease.InCubic: return t * t * t;
			case Ease.OutCubic: return 1 - Math.Pow(1 - t, 3);
			case Ease.InOutCubic: return InOut(t, 3);
			case Ease.InQuart: return Math.Pow(t, 4);
			case Ease.OutQuart: return 1 - Math.Pow(1 - t, 4);
			case Ease.InOutQuart: return InOut(t, 4);
			case Ease.InQuint: return Math.Pow(t, 5);
			case Ease.OutQuint: return 1 - Math.Pow(1 - t, 5);
			case Ease.InOutQuint: return InOut(t, 5);
			case Ease.InExpo: return t <= 0 ? 0 : Math.Pow(2, 10 * t - 10);
			case Ease.OutExpo: return t >= 1 ? 1 : 1 - Math.Pow(2, -10 * t);
			case Ease.InOutExpo:
				if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
				return t < 0.5 ? Math.Pow(2, 20 * t - 10) / 2 : (2 - Math.Pow(2, -20 * t + 10)) / 2;
			case Ease.InCirc: return 1 - Math.Sqrt(1 - t * t);
			case Ease.OutCirc: return Math.Sqrt(1 - (t - 1) * (t - 1));
			case Ease.InOutCirc:
				return t < 0.5 ? (1 - Math.Sqrt(1 - 4 * t * t)) / 2 : (Math.Sqrt(1 - Math.Pow(-2 * t + 2, 2)) + 1) / 2;
			case Ease.InElastic: return InElastic(t, 0.3);
			case Ease.OutElastic: return 1 - InElastic(1 - t, 0.3);
			case Ease.InOutElastic:
				return t < 0.5 ? InElastic(2 * t, 0.45) / 2 : 1 - InElastic(2 - 2 * t, 0.45) / 2;
			case Ease.InBack: return InBack(t);
			case Ease.OutBack: return 1 - InBack(1 - t);
			case Ease.InOutBack: return t < 0.5 ? InBack(2 * t) / 2 : 1 - InBack(2 - 2 * t) / 2;
			case Ease.InBounce: return 1 - OutBounce(1 - t);
			case Ease.OutBounce: return OutBounce(t);
			case Ease.InOutBounce: return t < 0.5 ? (1 - OutBounce(1 - 2 * t)) / 2 : (1 + OutBounce(2 * t - 1)) / 2;
			case Ease.Flash: return Flash(t);
			case Ease.InFlash: return Flash(t * t);
			case Ease.OutFlash: return Flash(1 - (1 - t) * (1 - t));
			case Ease.InOutFlash: return Flash(InOut(t, 2));
			case Ease.INTERNAL_Zero: return 1;
			default: return 1 - (1 - t) * (1 - t);
			}
		}

		// Power curve accelerating in the first half and mirrored in the second.
		static double InOut(double t, int power)
		{
			return t < 0.5 ? Math.Pow(2 * t, power) / 2 : 1 - Math.Pow(2 - 2 * t, power) / 2;
		}

		static double InBack(double t)
		{
			return t * t * ((Overshoot + 1) * t - Overshoot);
		}

		// Amplitude 1: a sine wave of the given period growing exponentially towards the end.
		static double InElastic(double t, double period)
		{
			if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
			double shift = period / 4;
			return -Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - shift) * 2 * Math.PI / period);
		}

		static double OutBounce(double t)
		{
			const double n = 7.5625, d = 2.75;
			if (t < 1 / d) return n * t * t;
			if (t < 2 / d) { t -= 1.5 / d; return n * t * t + 0.75; }
			if (t < 2.5 / d) { t -= 2.25 / d; return n * t * t + 0.9375; }
			t -= 2.625 / d;
			return n * t * t + 0.984375;
		}

		// A triangle wave of three strokes: start to end, back to start, to end.
		static double Flash(double t)
		{
			double s = t * 3;
			int stroke = Math.Min((int)s, 2);
			double f = s - stroke;
			return stroke % 2 == 0 ? f : 1 - f;
		}
	}
}
