using System;

/// <summary>
/// Everything the save file holds; SaveManager writes it with BinaryFormatter, and a new one is
/// a fresh game (SaveManager.reset then imports the card lists into cardDatabase).
/// </summary>
[Serializable]
public class SaveData
{
	public GameData gameData;
	public CardDatabase cardDatabase;
	public StoryData storyData;
	public TutorialData tutorialData;

	public SaveData()
	{
		gameData = new GameData();
		cardDatabase = new CardDatabase();
		storyData = new StoryData();
		tutorialData = new TutorialData();
	}
}
