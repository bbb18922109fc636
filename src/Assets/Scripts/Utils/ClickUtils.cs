/*
 * Throttles repeated clicks against one shared time of the last accepted click, in seconds from
 * PlayerInfoUtil.GetTimeDouble.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Utils {
	public class ClickUtils:MonoBehaviour {
		private static double _lastClickTime;

		public static bool IsDoubleClick(double limit) {
			double time = PlayerInfoUtil.GetTimeDouble();
			// A true result leaves the stored time unchanged, so the window counts from the last
			// accepted click.
			if (Math.Abs(time - _lastClickTime) < limit) {
				return true;
			}
			_lastClickTime = time;
			return false;
		}

		public static bool IsDoubleClick() {
			return IsDoubleClick(3);
		}

		public static double PrintTime() {
			double time = PlayerInfoUtil.GetTimeDouble();
			if (time - _lastClickTime < 0.5) {
				return time - _lastClickTime;
			}
			_lastClickTime = time;
			return time - _lastClickTime;
		}

	}
}
