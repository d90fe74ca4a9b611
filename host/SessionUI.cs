/*
 * Describes and drives UI components for the session's text commands. Describe turns an object's
 * enabled components into the short notes the screen tree prints after its name. Click and Type
 * find an active object through Named and deliver pointer or edit events as a finger would.
 * InputText is the shared test for an editable text field, so Describe and Type agree on which
 * components count as input fields.
 */
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	// What the player sees and touches on an object.
	public sealed partial class Session
	{
		static string Describe(GameObject go)
		{
			var sb = new StringBuilder();
			foreach (Component c in go.GetComponents<Component>())
			{
				// A disabled Behaviour adds nothing; components that are not Behaviours, such as
				// Transform, always pass this check.
				if (c is Behaviour b && !b.enabled)
					continue;
				switch (c)
				{
					case Text t: sb.Append($" \"{t.text}\""); break;
					case Image i: sb.Append($" [{(i.sprite == null ? "no sprite" : i.sprite.name)}]"); break;
					case Button btn: sb.Append(btn.IsInteractable() ? " (button)" : " (button, off)"); break;
					case Toggle tg: sb.Append($" (toggle {(tg.isOn ? "on" : "off")}{(tg.IsInteractable() ? "" : ", off")})"); break;
					// The value is printed with at most two decimals, so 0.333 prints "0.33" and
					// 30 prints "30".
					case Slider s: sb.Append($" (slider {s.value:0.##})"); break;
				}
				// This is checked apart from the switch, so an input-field component also gets its
				// text shown even if it matched no case above.
				if (InputText(c) is PropertyInfo p)
					sb.Append($" (input \"{p.GetValue(c)}\")");
			}
			return sb.ToString();
		}

		// click <name>: a finger tap on that object (a Button raises onClick when interactable, a Toggle flips).
		string Click(string name)
		{
			// Named lists the last-made match first, and the first match with a down or click
			// handler is taken; a same-named object with no handler is skipped.
			GameObject go = Named(name).FirstOrDefault(g => g.GetComponents<IPointerClickHandler>().Any() || g.GetComponents<IPointerDownHandler>().Any());
			if (go == null)
				return Named(name).Any() ? $"nothing to press on {name}\n" : $"no active {name}\n";
			// Only the first Selectable on the object decides whether the tap is refused.
			if (go.GetComponents<Selectable>().FirstOrDefault() is Selectable s && !s.IsInteractable())
				return $"{name} is not interactable\n";
			var data = new PointerEventData { button = PointerEventData.InputButton.Left, pointerCurrentRaycast = new RaycastResult { gameObject = go } };
			// Down handlers run before click handlers, in the order a real tap raises them.
			foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>())
				h.OnPointerDown(data);
			foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>())
				h.OnPointerClick(data);
			return "";
		}

		// type <name> <text>: an input field (a component with text and onEndEdit) takes the text and ends the edit.
		string Type(string name, string text)
		{
			Component field = Named(name).SelectMany(g => g.GetComponents<Component>()).FirstOrDefault(c => InputText(c) != null);
			if (field == null)
				return Named(name).Any() ? $"{name} has no input field\n" : $"no active {name}\n";
			InputText(field).SetValue(field, text);
			// onEndEdit is looked up first as a property, then as a field; if neither exists, only
			// the text changes.
			object onEndEdit = field.GetType().GetProperty("onEndEdit")?.GetValue(field) ?? field.GetType().GetField("onEndEdit")?.GetValue(field);
			onEndEdit?.GetType().GetMethod("Invoke", new[] { typeof(string) })?.Invoke(onEndEdit, new object[] { text });
			return "";
		}

		/// <summary>
		/// A component counts as an input field when it has any member named onEndEdit and a
		/// writable text property, so no input type is named here.
		/// </summary>
		static PropertyInfo InputText(Component c) =>
			c.GetType().GetMember("onEndEdit").Length > 0 && c.GetType().GetProperty("text") is PropertyInfo p && p.CanWrite ? p : null;
	}
}
