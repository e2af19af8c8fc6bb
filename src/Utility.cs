// Param_Cell, PetInfo_Cell, Post_Cell, Receipt_Cell 이 using 하는 이름공간 (쓰는 형은 없다)
namespace Utility { }
