/// <summary>
/// Holds one round's outcome for a seat: total is computed once in the constructor as score plus
/// bonus, and Won counts every result except None and Tie.
/// </summary>
public class GRRoundScoreData
{
	public enum RoundResult
	{
		None,
		Knock,
		Gin,
		BigGin,
		Undercut,
		Tie
	}

	public GRRoundScoreData(RoundResult roundResult, int score, int bonus)
	{
		this.roundResult = roundResult;
		this.score = score;
		this.bonus = bonus;
		this.total = this.score + this.bonus;
	}

	public bool Won
	{
		get
		{
			return roundResult != RoundResult.None && roundResult != RoundResult.Tie;
		}
	}

	public RoundResult roundResult;

	public int score;

	public int bonus;

	public int total;
}
