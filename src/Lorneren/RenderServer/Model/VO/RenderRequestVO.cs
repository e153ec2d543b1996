/*
 * Carries one render request from the socket handler through the queue. It holds the scene
 * identifiers and option lists, an output path, and the socket and packet used to answer the
 * caller.
 */
using BestHTTP.SocketIO;
using System;
using System.Collections.Generic;

namespace Lorneren.RenderServer.Model.VO
{
    public class RenderRequestVO
    {
        public RenderRequestVO()
        {
            // Both lists start empty so parsing can add to them directly. Normalising in
            // RenderRequestProxy may later replace them with null.
            PartIds =  new List<String>();
            Options = new List<String>();
        }

        public String EnvironmentId  { get; set; }
        
        public String BikeId { get; set; }
        
        public String BikeColor { get; set; }
        
        public List<String> PartIds { get; set; }
        
        public List<String> Options { get; set; }
        
        public String Camera { get; set; }
        
        public String Format { get; set; }

        public String ImagePath { get; set; }

        public Socket Socket { get; set; }

        public Packet Packet { get; set; }
    }
}
