/*
 * Pairs an asset bundle name with the names of the parts to show; ModelControllerMediator passes
 * both to ModelRenderController.UpdateBike.
 */
using System;
using System.Collections.Generic;

namespace Lorneren.RenderServer.Model.VO
{
    public class RequestModelUpdateVO
    {
        public RequestModelUpdateVO(String aAssetBundle, List<String> aParts)
        {
            AssetBundle = aAssetBundle;
            Parts = aParts;
        }

        public String AssetBundle  { get; set; }
        
        public List<String> Parts { get; set; }
    }
}
