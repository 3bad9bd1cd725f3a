// The size class of a text that shows a number, so that TextFormatter can fit the number to it.
public enum TextType
{
	Small,
	Large
}
