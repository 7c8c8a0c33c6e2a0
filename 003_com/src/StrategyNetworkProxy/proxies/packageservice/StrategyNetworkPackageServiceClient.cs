// The package service's generated client and its data contracts.
namespace StrategyNetworkProxy.proxies.packageservice {
    
    /// <remarks/>
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class StrategyNetworkPackageServiceClient : System.ServiceModel.ClientBase<StrategyNetworkProxy.proxies.packageservice.IStrategyNetworkPackageService>, StrategyNetworkProxy.proxies.packageservice.IStrategyNetworkPackageService {
        
        /// <summary>
        /// With no arguments, ClientBase takes its endpoint from the application configuration,
        /// which must then hold a single endpoint for this contract.
        /// </summary>
        public StrategyNetworkPackageServiceClient() {
        }
        
        /// <summary>
        /// Selects the configured endpoint element by its name.
        /// </summary>
        public StrategyNetworkPackageServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Keeps the named endpoint's binding and behaviors but sends to remoteAddress instead of
        /// the configured address.
        /// </summary>
        public StrategyNetworkPackageServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public StrategyNetworkPackageServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Builds the endpoint from code alone, so no configuration entry is read.
        /// </summary>
        public StrategyNetworkPackageServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public StrategyNetworkProxy.proxies.packageservice.DownloadKey startDownloadingPackage(StrategyNetworkProxy.proxies.packageservice.PackageRequest request) {
            // Each operation only forwards to the channel that ClientBase builds for the endpoint
            // chosen in the constructor. Faults and communication errors surface to the caller
            // unchanged.
            return base.Channel.startDownloadingPackage(request);
        }
        
        /// <summary>
        /// The argument is a Guid, the same type that DownloadKey.UUID carries, while the other
        /// operations take a request or a version string.
        /// </summary>
        public StrategyNetworkProxy.proxies.packageservice.PackageItem getPackage(System.Guid downloadingID) {
            return base.Channel.getPackage(downloadingID);
        }
        
        public StrategyNetworkProxy.proxies.packageservice.PackageItem getFullPackage(StrategyNetworkProxy.proxies.packageservice.PackageRequest request) {
            return base.Channel.getFullPackage(request);
        }
        
        /// <summary>
        /// ELVersion is a string in both info operations, while PackageRequest carries an int of
        /// the same name.
        /// </summary>
        public StrategyNetworkProxy.proxies.packageservice.PackageItem getPackageInfo(string ELVersion) {
            return base.Channel.getPackageInfo(ELVersion);
        }
        
        /// <summary>
        /// Same parameter and return type as getPackageInfo. The PackageServiceClient wrapper
        /// exposes only this one of the two.
        /// </summary>
        public StrategyNetworkProxy.proxies.packageservice.PackageItem getPackageInfo2(string ELVersion) {
            return base.Channel.getPackageInfo2(ELVersion);
        }
    }
    
    /// <remarks/>
    [global::System.Runtime.Serialization.DataContractAttribute(Name="PackageRequest", Namespace="http://schemas.datacontract.org/2004/07/com.quadaro.strategynetwork.model")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [global::System.SerializableAttribute()]
    public class PackageRequest : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// Holds members that arrive on the wire but are not declared in this contract, so an
        /// object that is received and sent back keeps them. NonSerialized leaves it out of binary
        /// serialization.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// The backing fields are private and are read and written only through the properties, so
        /// each change passes through the change test.
        /// </summary>
        private int StrategyIDField;
        
        private int ELVersionField;
        
        /// <summary>
        /// Browsable(false) hides the property from property grids. Unlike the data members, its
        /// setter raises no change event.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int StrategyID {
            // DataMember without a name puts each property on the wire under its own name, in
            // alphabetical order.
            get {
                return this.StrategyIDField;
            }
            set {
                // Equals compares by value. Setting StrategyID from 0 to 42 raises one
                // PropertyChanged named "StrategyID"; setting 42 again raises nothing.
                if ((this.StrategyIDField.Equals(value) != true)) {
                    this.StrategyIDField = value;
                    this.RaisePropertyChanged("StrategyID");
                }
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int ELVersion {
            get {
                return this.ELVersionField;
            }
            set {
                if ((this.ELVersionField.Equals(value) != true)) {
                    this.ELVersionField = value;
                    this.RaisePropertyChanged("ELVersion");
                }
            }
        }
        
        /// <summary>
        /// Raised only from the data members' setters, never from ExtensionData.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// The handler is copied to a local first, so a handler removed on another thread between
        /// the null test and the call does not cause a NullReferenceException. With no subscriber,
        /// nothing happens.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [global::System.Runtime.Serialization.DataContractAttribute(Name="DownloadKey", Namespace="http://schemas.datacontract.org/2004/07/com.quadaro.strategynetwork.model")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [global::System.SerializableAttribute()]
    public class DownloadKey : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// The only member of the key, and a value of the same type that getPackage takes.
        /// </summary>
        private System.Guid UUIDField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.Guid UUID {
            get {
                return this.UUIDField;
            }
            set {
                // Guid.Equals compares all 16 bytes, so assigning an equal key raises no UUID
                // change.
                if ((this.UUIDField.Equals(value) != true)) {
                    this.UUIDField = value;
                    this.RaisePropertyChanged("UUID");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [global::System.Runtime.Serialization.DataContractAttribute(Name="PackageItem", Namespace="http://schemas.datacontract.org/2004/07/com.quadaro.strategynetwork.model")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [global::System.SerializableAttribute()]
    public class PackageItem : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// The array is stored as given; this class copies nothing.
        /// </summary>
        private byte[] ContentField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] Content {
            get {
                return this.ContentField;
            }
            set {
                // Arrays compare by reference. Assigning a new array with the same bytes still
                // raises "Content", while changing bytes inside the current array raises nothing.
                if ((object.ReferenceEquals(this.ContentField, value) != true)) {
                    this.ContentField = value;
                    this.RaisePropertyChanged("Content");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [global::System.Runtime.Serialization.DataContractAttribute(Name="FileNotReadyFault", Namespace="http://www.tradingplatform.example/StrategyAdopter/FaultContracts/FileNotReady/2008/07")]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "3.0.0.0")]
    [global::System.SerializableAttribute()]
    public class FileNotReadyFault : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// The only declared member of this fault contract.
        /// </summary>
        private System.TimeSpan WaitForNextAttemptField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <remarks/>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public System.TimeSpan WaitForNextAttempt {
            get {
                return this.WaitForNextAttemptField;
            }
            set {
                // TimeSpan compares by tick count, so setting 00:00:30 twice raises one change.
                if ((this.WaitForNextAttemptField.Equals(value) != true)) {
                    this.WaitForNextAttemptField = value;
                    this.RaisePropertyChanged("WaitForNextAttempt");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            // Same copy-then-test pattern as the other contracts, so each class raises its own
            // event independently.
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
