/*
 * Stores a NotificationES2 as its single Notifications string and reads it back into the same
 * field. Read(reader) builds the object with the parameterless constructor before filling it.
 */
using Evlemex.OccupyMars.Scripts.UI.Notification;

public class ES2UserType_PyramidOccupyMarsUINotificationNotificationES2 : ES2Type {
    public ES2UserType_PyramidOccupyMarsUINotificationNotificationES2() : base(typeof(NotificationES2)) { }

    public override void Write(object obj, ES2Writer writer) {
        NotificationES2 data = (NotificationES2)obj;
        writer.Write<string>(data.Notifications);
    }

    public override object Read(ES2Reader reader) {
        NotificationES2 data = new NotificationES2();
        Read(reader, data);
        return data;
    }

    public override void Read(ES2Reader reader, object obj) {
        NotificationES2 data = (NotificationES2)obj;
        data.Notifications = reader.Read<string>();
    }
}
