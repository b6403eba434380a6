namespace BraraRia.N_MISPRO { }
