using System.Collections.Generic;

/// The player's rating of the game and comment.
public class SaveFeedbackCommand : ServerCommand
{
	private readonly int m_Stars;
	private readonly string m_Comment;

	public SaveFeedbackCommand(int stars, string comment)
	{
		m_Stars = stars;
		m_Comment = comment ?? string.Empty;
	}

	public override string CommandName
	{
		get { return "user.feedback"; }
	}

	protected override void FillRequest(Dictionary<string, object> request)
	{
		request["rating"] = m_Stars;
		request["comment"] = m_Comment;
	}
}
