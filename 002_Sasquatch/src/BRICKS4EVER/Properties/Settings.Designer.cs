namespace BRICKS4EVER.Properties {
    
    
    internal sealed partial class Settings {
    }
}
