/*
 * Limits a TMP input field to characters that encode as one UTF-8 byte, that is ASCII, checking
 * each character as it is added.
 */
using System.Text;
using TMPro;
using UnityEngine;

public class InputNameValidation : MonoBehaviour {

    private TMP_InputField inputField;
    public void Start()
    {
        inputField = GetComponent<TMP_InputField>();
        inputField.onValidateInput += delegate (string input, int charIndex, char addedChar) { return MyValidate(addedChar); };
    }
    private char MyValidate(char charToValidate)
    {
        // For example, 'a' takes 1 byte and is kept, while 'é' takes 2 and is replaced by '\0',
        // which the field drops.
        if (Encoding.UTF8.GetByteCount(charToValidate + "") == 1)
        {
            return charToValidate;
        }
        return '\0';
    }
}
