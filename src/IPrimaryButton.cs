/// <summary>
/// The owner of a SubButtonElement, which forwards its button states to it.
/// </summary>
public interface IPrimaryButton
{
	void renderUp();
	void renderOver();
	void renderOut();
	void renderDown();
	void renderReturnUp();
	void renderDisabled();
}
