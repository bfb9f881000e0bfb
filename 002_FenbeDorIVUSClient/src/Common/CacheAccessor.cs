/*
 * Keeps client-wide data in one singleton registered through ABP dependency injection: the friend
 * list, pending invites and RTSP devices. Each setter notifies only when a different instance is
 * assigned. Items added to a List in place do not notify bindings; only Iinvites, being a
 * BindableCollection, reports item changes itself.
 */
using System.Collections.Generic;
using Caliburn.Micro;
using FenbeDor.IVUS.Core;
using Volo.Abp.DependencyInjection;

namespace FenbeDor.IVUS.Client.Common
{
    public class CacheAccessor:NotifyBase, ISingletonDependency
    {
        private List<UserProfileInfoEntity> allFriends=new List<UserProfileInfoEntity>();
        /// <summary>
        /// Unlike the other two fields, this one starts as null, so readers of RtspDevices must
        /// handle null until it is assigned.
        /// </summary>
        private List<RtspDevice> rtspDevices;

        private BindableCollection<UserProfileRequestEntity> iinvites=new BindableCollection<UserProfileRequestEntity>();


        public List<UserProfileInfoEntity> AllFriends
        {
            get { return allFriends; }
            private set
            {
                if (Equals(allFriends, value))
                    return;
                allFriends = value;
                NotifyOfPropertyChange(nameof(AllFriends));
            }
        }



        public BindableCollection<UserProfileRequestEntity> Iinvites
        {
            get { return iinvites; }
            set {
                if (Equals(iinvites, value))
                    return;
                iinvites = value;
                NotifyOfPropertyChange(nameof(Iinvites));
            }
        }



        public List<RtspDevice> RtspDevices
        {
            get { return rtspDevices; }
            set
            {
                if (Equals(rtspDevices, value)) return;
                rtspDevices = value;
                NotifyOfPropertyChange(nameof(RtspDevices));
            }
        }
    }
}
