// Stand-in for UnityEngine.UI.InputField: text rules, validation, focus and events; typing comes from the host (plain C#, no Unity).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler
    {
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        [SerializeField] Text m_TextComponent;
        [SerializeField] Graphic m_Placeholder;
        [SerializeField] ContentType m_ContentType = ContentType.Standard;
        [SerializeField] int m_CharacterLimit;
        [SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] protected string m_Text = string.Empty;
        [NonSerialized] OnValidateInput m_OnValidateInput;
        [NonSerialized] bool m_AllowInput;

        protected InputField() { }

        public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; UpdateLabel(); } }
        public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
        /// <summary>Password only changes what textComponent shows; the number, name and e-mail types validate characters.</summary>
        public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
        /// <summary>0 = no limit. Setting it does not shorten the current text.</summary>
        public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); UpdateLabel(); } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        /// <summary>Called for each added character (typed or set through text); returning '\0' drops it.</summary>
        public OnValidateInput onValidateInput { get { return m_OnValidateInput; } set { m_OnValidateInput = value; } }
        public bool isFocused { get { return m_AllowInput; } }

        /// <summary>
        /// As Unity: drops '\0', '\n' and '\t', passes each character through onValidateInput (or the content
        /// type's validation), keeps at most characterLimit, and invokes onValueChanged if the text changed.
        /// </summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                if (m_Text == value) return;
                value = (value ?? "").Replace("\0", "").Replace("\n", "").Replace("\t", "");
                var validator = m_OnValidateInput ?? (Validation != ContentType.Standard ? Validate : (OnValidateInput)null);
                if (validator != null)
                {
                    m_Text = "";
                    int count = m_CharacterLimit > 0 ? Math.Min(m_CharacterLimit, value.Length) : value.Length;
                    for (int i = 0; i < count; i++)
                    {
                        char c = validator(m_Text, m_Text.Length, value[i]);
                        if (c != 0) m_Text += c;
                    }
                }
                else m_Text = m_CharacterLimit > 0 && value.Length > m_CharacterLimit ? value.Substring(0, m_CharacterLimit) : value;
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        /// <summary>Focuses the field (isFocused) when it is active, enabled and interactable.</summary>
        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable()) return;
            m_AllowInput = true;
            UpdateLabel();
        }

        /// <summary>Ends editing: unfocuses and, if interactable, invokes onEndEdit with the text.</summary>
        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            UpdateLabel();
            if (IsInteractable()) m_OnEndEdit.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) ActivateInputField();
        }

        /// <summary>
        /// Stand-in only: the player types chars on the keyboard. Focuses the field first (nothing is typed if it
        /// cannot be focused); as Unity selects a field's text when it gains focus, the first char added to a field
        /// that was not focused replaces its text. Each char is appended at the end through onValidateInput (or the
        /// content type's validation) and characterLimit, invoking onValueChanged per char added; '\n' or '\r' is
        /// the Return key, which ends editing (DeactivateInputField, so onEndEdit). The field stays focused
        /// otherwise: call DeactivateInputField() to end editing as leaving the field does.
        /// </summary>
        public void Type(string chars)
        {
            bool selected = !m_AllowInput;
            ActivateInputField();
            if (!m_AllowInput) return;
            foreach (char ch in chars ?? "")
            {
                if (ch == '\n' || ch == '\r') { DeactivateInputField(); return; }
                if (ch == '\t' || char.IsSurrogate(ch)) continue;
                char c = ch;
                if (m_OnValidateInput != null) c = m_OnValidateInput(m_Text, m_Text.Length, c);
                else if (Validation != ContentType.Standard) c = Validate(m_Text, m_Text.Length, c);
                if (c == 0) continue;
                if (selected) { m_Text = ""; selected = false; }
                if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit) continue;
                m_Text += c;
                UpdateLabel();
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        protected override void OnEnable() { base.OnEnable(); UpdateLabel(); }
        protected override void OnDisable() { DeactivateInputField(); base.OnDisable(); }

        void UpdateLabel()
        {
            if (m_Placeholder != null) m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
            if (m_TextComponent != null)
                m_TextComponent.text = m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? new string('*', m_Text.Length) : m_Text;
        }

        // The character validation that Unity derives from the content type (Standard = none).
        ContentType Validation
        {
            get
            {
                switch (m_ContentType)
                {
                    case ContentType.IntegerNumber: case ContentType.Pin: return ContentType.IntegerNumber;
                    case ContentType.DecimalNumber: case ContentType.Alphanumeric: case ContentType.Name: case ContentType.EmailAddress: return m_ContentType;
                    default: return ContentType.Standard;
                }
            }
        }

        const string kEmailSpecialCharacters = "!#$%&'*+-/=?^_`{|}~";

        /// <summary>Unity's character validation, with the caret at pos.</summary>
        protected char Validate(string text, int pos, char ch)
        {
            if (!enabled) return ch;
            ContentType v = Validation;
            if (v == ContentType.IntegerNumber || v == ContentType.DecimalNumber)
            {
                bool cursorBeforeDash = pos == 0 && text.Length > 0 && text[0] == '-';
                if (!cursorBeforeDash)
                {
                    if (ch >= '0' && ch <= '9') return ch;
                    if (ch == '-' && pos == 0) return ch;
                    if ((ch == '.' || ch == ',') && v == ContentType.DecimalNumber && text.IndexOfAny(new[] { '.', ',' }) == -1) return ch;
                }
            }
            else if (v == ContentType.Alphanumeric)
            {
                if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')) return ch;
            }
            else if (v == ContentType.Name)
            {
                char prev = pos > 0 ? text[pos - 1] : ' ';
                if (char.IsLetter(ch))
                {
                    if (char.IsLower(ch) && prev == ' ') return char.ToUpper(ch);
                    if (char.IsUpper(ch) && prev != ' ' && prev != '\'') return char.ToLower(ch);
                    return ch;
                }
                bool nearSeparator = (pos > 0 && (prev == ' ' || prev == '\'')) || (pos < text.Length && (text[pos] == ' ' || text[pos] == '\''));
                if (ch == '\'' && !text.Contains("'") && !nearSeparator) return ch;
                if (ch == ' ' && pos != 0 && !nearSeparator) return ch;
            }
            else if (v == ContentType.EmailAddress)
            {
                if ((ch >= 'A' && ch <= 'Z') || (ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')) return ch;
                if (ch == '@' && text.IndexOf('@') == -1) return ch;
                if (kEmailSpecialCharacters.IndexOf(ch) != -1) return ch;
                if (ch == '.')
                {
                    char last = text.Length > 0 ? text[Mathf.Clamp(pos, 0, text.Length - 1)] : ' ';
                    char next = text.Length > 0 ? text[Mathf.Clamp(pos + 1, 0, text.Length - 1)] : '\n';
                    if (last != '.' && next != '.') return ch;
                }
            }
            return '\0';
        }
    }
}
