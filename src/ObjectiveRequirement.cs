/// <summary>
/// A requirement that passes when another objective, looked up by ID through GameData, is achieved
/// or open, depending on the operation string. Any other operation throws on Check, and the count
/// argument is ignored.
/// </summary>
public class ObjectiveRequirement : Requirement
{
	string ID = "";
	string Operation;

	public ObjectiveRequirement(string ID, string operation)
		: base()
	{
		Operation = operation;
		this.ID = ID;
	}

	public override bool Check(int count = 1)
	{
		if (Operation == "achieved")
			return GameData.GetObjective(ID).Achieved;
		else if (Operation == "open")
			return GameData.GetObjective(ID).Open;
		else
			throw new System.Exception("Wrong requirement operation");
	}
}
