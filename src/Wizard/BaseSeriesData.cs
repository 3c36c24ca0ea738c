namespace Wizard {
	/// <summary>
	/// A series of the shop (sleeves, leader skins, build decks): its id, name, introduction and
	/// the images of its title and drumroll.
	/// </summary>
	public class BaseSeriesData {
		public int Id { get; protected set; }
		public string Name { get; protected set; }
		public string Introduction { get; protected set; }
		public string TitlePath { get; protected set; }
		public string DrumrollPath { get; protected set; }
	}
}
