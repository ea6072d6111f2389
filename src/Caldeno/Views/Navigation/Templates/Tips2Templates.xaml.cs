namespace Caldeno.Views.Navigation.Templates {
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    
    
    public partial class Tips2Templates : global::Xamarin.Forms.ContentView {
        
        public Tips2Templates() {
            this.InitializeComponent();
        }
    }
}
