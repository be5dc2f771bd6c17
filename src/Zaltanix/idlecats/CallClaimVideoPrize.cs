using zaltanix.coreserver.calls;

namespace zaltanix.idlecats
{
    /// <summary>Gives the gem prize of the videos, once video_wait_time has passed since the last: video_base_amount plus video_step_amount for each prize before; the server sends the new resources, video_reward_time and video_reward_steps.</summary>
    public class CallClaimVideoPrize : CallBase
    {
    }
}
