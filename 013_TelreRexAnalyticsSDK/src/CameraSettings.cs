namespace TelreRex.Analytics.SDK
{
	public class CameraSettings
	{
		/// <summary>
		/// Угол обзора камеры
		/// </summary>
		public CameraFieldOfView FieldOfView { get; set; }

		/// <summary>
		/// Режим установки камеры по отношению к сцене
		/// </summary>
		public CameraView CameraView { get; set; }

		/// <summary>
		/// Режим движения камеры
		/// </summary>
		public CameraMoveMode CameraMoveMode { get; set; }

		/// <summary>
		/// Высота установки камеры (в метрах)
		/// </summary>
		public int InstallationHeight { get; set; }

		/// <summary>
		/// Перспектива обзора
		/// </summary>
		public CameraPerspective Perspective { get; set; }

		/// <summary>
		/// Defaults to a static, angled camera with a normal field of view, mounted at 3 m;
		/// Perspective stays null.
		/// </summary>
		public CameraSettings()
		{
			FieldOfView = CameraFieldOfView.Normal;
			CameraView = CameraView.Angle;
			CameraMoveMode = CameraMoveMode.Static;
			InstallationHeight = 3;
		}
	}
}
