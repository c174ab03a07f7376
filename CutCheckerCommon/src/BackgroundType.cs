namespace CutChecker.Common {
	/// <summary>
	/// Типы фона
	/// </summary>
	public enum BackgroundType {
		/// <summary>
		/// Пустой фон
		/// </summary>
		Blank = 0,
		/// <summary>
		/// Фоновое изображение
		/// </summary>
		Image = 1
	}
}
