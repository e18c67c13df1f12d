/*
 * Message handed to notification observers, holding the sender, the notification name and an
 * optional payload.
 */
using UnityEngine;

public class Notification {

    public Component sender;
    public string name;
    public object data;

    /// <summary>
    /// Leaves data null; observers that cast data to a value type such as AbilityType would throw
    /// on unboxing it, so those names need the three-argument form.
    /// </summary>
    public Notification(Component aSender, string aName) {
        this.sender = aSender;
        this.name = aName;
        this.data = null;
    }

    public Notification(Component aSender, string aName, object aData) {
        this.sender = aSender;
        this.name = aName;
        this.data = aData;
    }

}
