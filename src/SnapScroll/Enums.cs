namespace SnapScroll {
	/// <summary>
	/// The curves TweenAnchorPosition.EvaluateProgress knows.
	/// </summary>
	public enum Ease {
		Linear,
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
		InSine,
		OutSine,
		InOutSine,
		InExpo,
		OutExpo,
		InOutExpo,
		InCirc,
		OutCirc,
		InOutCirc
	}

	/// <summary>
	/// What a finished run does: stop, start again from the beginning, or go back the other way.
	/// </summary>
	public enum Loop {
		None,
		Loop,
		PingPong
	}
}
