namespace BRICKS4EVER.Properties {
    
    
    internal sealed class Settings {
    }
}
