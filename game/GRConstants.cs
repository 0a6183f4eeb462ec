/// <summary>
/// Gathers the game's shared literals: sound resource paths, on-screen captions and messages,
/// scoring numbers, and layout distances for card symbols and deck stacking. Several entries share
/// a value, so editing one of them leaves its twin unchanged.
/// </summary>
public class GRConstants {
	/// <summary>
	/// Discarding and dealing or drawing use the same sound path.
	/// </summary>
	public const string DISCARD_CARD_SOUND = "GR/sounds/sfx/dealing_cards";
	public const string DEAL_OR_DRAW_CARD_SOUND = "GR/sounds/sfx/dealing_cards";
	
	public const string TAP_SOUND = "GR/sounds/sfx/tap";
	
	/// <summary>
	/// Game and round wins play the same sound.
	/// </summary>
	public const string GAME_WINNER_SOUND = "GR/sounds/sfx/win_game";
	public const string ROUND_WINNER_SOUND = "GR/sounds/sfx/win_game";
	public const string INVALID_DISCARD_SOUND = "GR/sounds/sfx/invalid_discard";
	public const string PLAYER_LOSE_SOUND = "GR/sounds/sfx/lose";
	
	public const string KNOCK_TEXT = "KNOCK";
	public const string GIN_TEXT = "GIN";
	public const string BIG_GIN_TEXT = "BIG GIN";
	public const string ROUND_TEXT = "ROUND";
	public const string SCORE_TEXT = "SCORE";
	public const string BONUS_TEXT = "BONUS";
	public const string TOTAL_TEXT = "TOTAL";
	public const string GAME_BONUS_TEXT = "GAME BONUS";
	public const string LINE_BONUS_TEXT = "LINE BONUS";
	public const string GRAND_TOTAL_TEXT = "GRAND TOTAL";
	
	public const string TAP_DECK_MESSAGE = "Tap the deck or press deal to start the game";
	public const string DISCARD_MESSAGE = "Your turn. Discard a card from your hand.";
	public const string KNOCK_MESSAGE = "Discard a card or Knock!";
	public const string DISCARD_ERROR_MESSAGE = "Can't discard the recent card from discard pile";
	/// <summary>
	/// Goes after a player's name; the escaped quote is an apostrophe.
	/// </summary>
	public const string BOT_TURN_SUFFIX = "\'s turn!";
	public const string DRAW_MESSAGE = "Your turn. Draw a card!";
	
	/// <summary>
	/// The embedded \n characters split the prompt into three lines.
	/// </summary>
	public const string NEW_VERSION_AVAILABLE_TEXT = "A NEW VERSION OF THE GAME IS \nAVAILABLE. DO YOU WANT TO\n DOWNLOAD IT?";
	public const string ACCEPT_TEXT = "ACCEPT";
	public const string CANCEL_TEXT = "CANCEL";
	public const string UPDATE_TEXT = "UPDATE";
	public const string YES_TEXT = "YES";
	public const string NO_TEXT = "NO";
	public const string EXIT_TEXT = "EXIT";
	public const string BUY_TEXT = "BUY";
	public const string QUIT_GAME_TEXT = "ARE YOU SURE TO QUIT THE GAME?";
	/// <summary>
	/// A string.Format pattern: filling it with 2 and 5 gives "2/5".
	/// </summary>
	public const string PAGES_FORMAT = "{0}/{1}";
	
	public const string CONFIRM_PURCHASE_TITLE_TEXT = "CONFIRM YOUR PURCHASE";
	public const string CONFIRM_PURCHASE_MSG_TEXT = "Do you want to buy one Gin Rummy Ad-Free \n for $1.99?";
	public const string REMOVE_ADS_TEXT = "REMOVE ADS";
	
	public const string THIS_GAME_TEXT = "THIS GAME";
	public const string THIS_ROUND_TEXT = "THIS ROUND";
	public const string WIN_TEXT = "WIN";
	public const string WINS_TEXT = "WINS";
	public const string TIE_ROUND_TEXT = "TIE ROUND";
	public const string SPACE_TEXT = " ";
	
	public const int MIN_WINNER_POINTS = 100;
	public const int STOCK_PILE_TIE_MIN_CARDS = 2;
	public const int MAX_ROUND_SCORES = 5;
	
	public const int BIG_GIN_BONUS = 31;
	public const int GIN_BONUS = 25;
	public const int LINE_BONUS = 25;
	public const int UNDERCUT_BONUS = 10;
	public const int GAME_BONUS = 100;
	
	public const int ZERO = 0;
	public const float ZERO_FLOAT = 0f;
	
	/// <summary>
	/// The melds spacing steps down from 0.064 to 0.05 to 0.04 in its compressed variants.
	/// </summary>
	public const float DEADWOOD_SYMBOLS_X_DISTANCE = 0.075f;
	public const float MELDS_SYMBOLS_X_DISTANCE = 0.064f;
	public const float MELDS_SYMBOLS_X_DISTANCE_COMPRESSED = 0.05f;
	public const float MELDS_SYMBOLS_X_DISTANCE_VERY_COMPRESSED = 0.04f;
	
	public const float OFFSET_DECK_DISTANCE = 0.001f;
	
	public const float INITIAL_Z_DISTANCE = -1f;
	public const float CARD_Z_INCREMENT_FOR_DECK = 0.03f;
	public const float HALF_ONE = 2f;
}
