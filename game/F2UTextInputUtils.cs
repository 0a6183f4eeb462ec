/*
 * Checks whether a text fits the character rules of an input mode. The static constructor stores
 * one Regex for each of the eight InputType values in MODALITY, and after that the instances are
 * only read. GetRegex hands back the stored Regex, while IsValid runs IsMatch on the text and
 * turns a missing key into false.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

public sealed class F2UTextInputUtils
{
	private static readonly Dictionary<InputType, Regex> MODALITY;

	public enum InputType
	{
		Default,
		ASCIICapable,
		NumbersAndPunctuation,
		URL,
		Number,
		Phone,
		NamePhone,
		EmailAddress
	}

	static F2UTextInputUtils()
	{
		Dictionary<InputType, Regex> modality = new Dictionary<InputType, Regex>();
		// All patterns except Default are anchored with ^ and $, so the whole text must match.
		// Because of their * quantifiers, ASCIICapable, Number, NumbersAndPunctuation, Phone and NamePhone
		// accept an empty string; for example Number accepts "" and "0042".
		modality[InputType.ASCIICapable] = new Regex("^[\\x00-\\x7F]*$");
		modality[InputType.Number] = new Regex("^\\d*$");
		modality[InputType.NumbersAndPunctuation] = new Regex("^[0-9\\x21\\x22\\x23\\x24\\x25\\x26\\x27\\x28\\x29\\x2A\\x2B\\x2C\\x2D\\x2E\\x2F\\x3C\\x3E\\x3E\\x7E\\x7F]*$");
		// Phone accepts an optional "(+digits)" or "+digits" prefix of up to five digits, then
		// hyphen-separated groups of up to six digits, with no spaces; for example
		// "(+34)600-123-456" matches and "600 123" does not.
		modality[InputType.Phone] = new Regex("^((\\x28\\x2B[0-9]{0,5}\\x29)|(\\x2B[0-9]{0,5}))?([0-9]{1,6}\\x2D)*[0-9]{0,6}$");
		// NamePhone accepts either a name made of letters, spaces, apostrophes, hyphens and
		// periods, or the Phone form, but never the two mixed: "Ann O'Neil" matches, "Ann 600"
		// does not.
		modality[InputType.NamePhone] = new Regex("^([\\p{L}\\x20\\x27\\x2D\\x2E]*|((\\x28\\x2B[0-9]{0,5}\\x29)|(\\x2B[0-9]{0,5}))?([0-9]{1,6}\\x2D)*[0-9]{0,6})$");
		modality[InputType.URL] = new Regex("^((ht|f)tp(s?)\\:\\/\\/)?[0-9a-zA-Z]([-.\\w]*[0-9a-zA-Z])*(:(0-9)*)*(\\/?)([a-zA-Z0-9\\-\\.\\?\\,\\'\\/\\\\\\+&amp;%\\$#_]*)?$");
		modality[InputType.EmailAddress] = new Regex("^((\\(.*\\))?((\\x22[A-Za-z0-9\\x21\\x23\\x24\\x25\\x26\\x27\\x2A\\x2B\\x2D\\x2F\\x3D\\x3E\\x5E\\x5F\\x60\\x7B\\x7E\\x7F\\x80\\x2E\\x20\\x28\\x29\\x2C\\x3A\\x3B\\x3C\\x3E\\x40\\x5B\\x5D]\\x22)+|[A-Za-z0-9\\x21\\x23\\x24\\x25\\x26\\x27\\x2A\\x2B\\x2D\\x2F\\x3D\\x3E\\x5E\\x5F\\x60\\x7B\\x7E\\x7F\\x80\\x2E]+|(\\x22[A-Za-z0-9\\x33\\x35\\x36\\x37\\x38\\x39\\x42\\x43\\x45\\x47\\x61\\x63\\x94\\x95\\x96\\x96\\x123\\x124\\x125\\x126\\x46\\x32\\x40\\x41\\x44\\x58\\x59\\x60\\x62\\x64\\x91\\x93]\\x22)+)+(\\(.*\\))?)@(\\(.*\\))?((((\\x22[A-Za-z0-9\\x21\\x23\\x24\\x25\\x26\\x27\\x2A\\x2B\\x2D\\x2F\\x3D\\x3E\\x5E\\x5F\\x60\\x7B\\x7E\\x7F\\x80\\x2E\\x20\\x28\\x29\\x2C\\x3A\\x3B\\x3C\\x3E\\x40\\x5B\\x5D]\\x22)+|[A-Za-z0-9\\x21\\x23\\x24\\x25\\x26\\x27\\x2A\\x2B\\x2D\\x2F\\x3D\\x3E\\x5E\\x5F\\x60\\x7B\\x7E\\x7F\\x80\\x2E]+|(\\x22[A-Za-z0-9\\x33\\x35\\x36\\x37\\x38\\x39\\x42\\x43\\x45\\x47\\x61\\x63\\x94\\x95\\x96\\x96\\x123\\x124\\x125\\x126\\x46\\x32\\x40\\x41\\x44\\x58\\x59\\x60\\x62\\x64\\x91\\x93]\\x22)+)+)|(\\x5B[0-9]{1,3}\\x2E[0-9]{1,3}\\x2E[0-9]{1,3}\\x2E[0-9]{1,3}\\x5D)\\x2E)*((((\\x22[A-Za-z0-9\\x21\\x23\\x24\\x25\\x26\\x27\\x2A\\x2B\\x2D\\x2F\\x3D\\x3E\\x5E\\x5F\\x60\\x7B\\x7E\\x7F\\x80\\x2E\\x20\\x28\\x29\\x2C\\x3A\\x3B\\x3C\\x3E\\x40\\x5B\\x5D]\\x22)+|[A-Za-z0-9\\x21\\x23\\x24\\x25\\x26\\x27\\x2A\\x2B\\x2D\\x2F\\x3D\\x3E\\x5E\\x5F\\x60\\x7B\\x7E\\x7F\\x80\\x2E]+|(\\x22[A-Za-z0-9\\x33\\x35\\x36\\x37\\x38\\x39\\x42\\x43\\x45\\x47\\x61\\x63\\x94\\x95\\x96\\x96\\x123\\x124\\x125\\x126\\x46\\x32\\x40\\x41\\x44\\x58\\x59\\x60\\x62\\x64\\x91\\x93]\\x22)+)+)|(\\x5B[0-9]{1,3}\\x2E[0-9]{1,3}\\x2E[0-9]{1,3}\\x2E[0-9]{1,3}\\x5D))(\\(.*\\))?$");
		// Default is unanchored, and its * allows a zero-length match, so IsMatch is true for any
		// non-null text.
		modality[InputType.Default] = new Regex("[.\\n]*");
		MODALITY = modality;

    }

	public static Regex GetRegex(InputType mode)
	{
		return MODALITY[mode];
	}

	public static bool IsValid(InputType mode, string text)
	{
		try {
			Regex regex = MODALITY[mode];
			// A null text makes IsMatch throw ArgumentNullException, which the catch below does
			// not handle.
			return regex.IsMatch (text);
		} 
		catch (KeyNotFoundException)
		{
			return false;
		}
	}
}
