/// <summary>
/// The content of a Sleeve; it may take an input first and answers true when it used it.
/// </summary>
public interface ISleeveElement
{
	bool handleInput(INPUT_TYPE pInput, INPUT_PHASE pPhase, WMPointer pPointer);
}
